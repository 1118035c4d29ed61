using System.Diagnostics;
using JaldeVia.Core;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Declares the composite view json object
    /// </summary>
    [DebuggerDisplay("Configuration View Composite VM ({Name})")]
    public class ConfigurationViewCompositeVM : ViewModelBase, IConfigurationViewCompositeVM
    {
        #region Properties

        /// <summary>
        /// The composite view groups (members) and their details
        /// </summary>
        public List<IConfigurationViewGroupVM> Groups { get; } = new List<IConfigurationViewGroupVM>();

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationViewCompositeVM"/>
        /// </summary>
        /// <param name="view">The configuration view for which to create the composite</param>
        public ConfigurationViewCompositeVM(IConfigurationViewComposite view)
        {
            // Every child group view model is built here, once, so the Groups list only mirrors
            // the declaration as it stood at construction time.
            Name = view.Name;
            DeviceId = view.DeviceId;
            View = view.View;
            Documentation = view.Documentation;
            foreach(var group in view.Groups)
            {
                Groups.Add(new ConfigurationViewGroupVM(group));
            }
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // The base cleanup runs first, then each child group that implements ICleanup is
            // cleaned, so the whole subtree gets released.
            base.Cleanup();
            foreach (var groupVM in Groups.OfType<ICleanup>())
            {
                groupVM.Cleanup();
            }
        }

        /// <summary>
        /// The composite name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The composite device id, "Common" if this composite is not device-specific
        /// </summary>
        public string DeviceId { get; }

        /// <summary>
        /// The composite view
        /// </summary>
        public string View { get; }

        /// <summary>
        /// The composite documentation, if applicable
        /// </summary>
        public string Documentation { get; }
    }
}
