/*
 * Base classes for synchronous and asynchronous package tasks, both bound to RICBoxContext.
 */
using Cake.Frosting;

namespace RICBox.Updater.Common;

#region Cake Rbpac Updater

public abstract class RbpacTask : FrostingTask<RICBoxContext>
{
}

public abstract class AsyncRbpacTask : AsyncFrostingTask<RICBoxContext>
{
}

#endregion
