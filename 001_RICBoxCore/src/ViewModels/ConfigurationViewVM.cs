using System.Diagnostics;
using JaldeVia.Core;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Declares the configuration view json object
    /// </summary>
    [DebuggerDisplay("Configuration View VM ({Name})")]
    public class ConfigurationViewVM : ViewModelBase, IConfigurationViewVM
    {
        #region Properties

        /// <summary>
        /// A list of groups and their data fields or subgroups, if any
        /// </summary>
        public List<IConfigurationViewGroupVM> Groups { get; } = new List<IConfigurationViewGroupVM>();

        /// <summary>
        /// This composites of this configuration view
        /// </summary>
        public List<IConfigurationViewCompositeVM> Composites { get; } = new List<IConfigurationViewCompositeVM>();

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationViewVM"/>
        /// </summary>
        /// <param name="view">The original configuration view declaration</param>
        public ConfigurationViewVM(IConfigurationView view)
        {
            Name = view.Name;
            // Groups are wrapped before composites, and every composite builds its own group view
            // models from scratch.
            foreach(var group in view.Groups)
            {
                Groups.Add(new ConfigurationViewGroupVM(group));
            }
            foreach(var composite in view.Composites)
            {
                Composites.Add(new ConfigurationViewCompositeVM(composite));
            }
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // Cleanup goes down through both groups and composites, so each nested view model is
            // released.
            base.Cleanup();
            foreach (var groupVM in Groups.OfType<ICleanup>())
            {
                groupVM.Cleanup();
            }
            foreach (var composite in Composites.OfType<ICleanup>())
            {
                composite.Cleanup();
            }
        }

        /// <summary>
        /// The configuration view name
        /// </summary>
        public string Name { get; }
    }
}
