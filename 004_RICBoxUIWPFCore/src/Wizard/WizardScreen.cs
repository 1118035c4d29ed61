/*
 * Base class for wizard screens. Context is read from the parent on every access, and ShowNotes is
 * false when Notes is null or empty.
 */
using RICBox.UI.WPF.Core.Plugins;
using System.Collections.Generic;
using Stylet;
using System.Linq;


namespace RICBox.UI.WPF.Core.Wizard
{
    public abstract class WizardScreen<TContext> : Screen, IHaveContext<TContext>, IWizardScreen<TContext>
    {
        public TContext Context => this.Parent.As<IHaveContext<TContext>>().Context;

        public virtual IList<string> Notes { get; }
        public virtual bool ShowNotes => Notes?.Any() ?? false;
    }
}
