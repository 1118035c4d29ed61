/*
 * Lifetime hooks for RICBoxContext. Setup points RbpkgContentsDirectory at package/contents under
 * the working directory, and teardown does nothing.
 */
using Cake.Core;
using Cake.Frosting;

namespace RICBox.Updater.Common;

public class RICBoxUpdaterLifetime : FrostingLifetime<RICBoxContext>
{
    public override void Setup(RICBoxContext context, ISetupContext info)
    {
        context.RbpkgContentsDirectory =
            context.Environment.WorkingDirectory.Combine("package/contents");
    }
    
    public override void Teardown(RICBoxContext context, ITeardownContext info)
    {
    }
}
