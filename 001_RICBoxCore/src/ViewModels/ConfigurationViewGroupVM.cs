using System.Diagnostics;
using JaldeVia.Core;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Declares the view group json object
    /// </summary>
    [DebuggerDisplay("Configuration View Group VM ({Name})")]
    public class ConfigurationViewGroupVM : ViewModelBase, IConfigurationViewGroupVM
    {
        #region Properties

        /// <summary>
        /// The base data fields
        /// </summary>
        public List<string> DataFields { get; }

        /// <summary>
        /// The indexed field groups in this group or an empty collection if there are none
        /// </summary>
        public List<IConfigurationViewIndexedFieldGroupVM> IndexedFieldGroups { get; } = new List<IConfigurationViewIndexedFieldGroupVM>();

        /// <summary>
        /// The subgroups in this group or an empty collection if there are none
        /// </summary>
        public List<IConfigurationViewSubGroupVM> SubGroups { get; } = new List<IConfigurationViewSubGroupVM>();

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationViewGroupVM"/>
        /// </summary>
        /// <param name="group">The original group declaration</param>
        public ConfigurationViewGroupVM(IConfigurationViewGroup group)
        {
            Name = group.Name;
            // DataFields is assigned by reference rather than copied, so any later change to the
            // declaration's list shows up here as well.
            DataFields = group.DataFields;
            // Indexed groups are wrapped before subgroups, and each list keeps the order of its
            // declaration.
            foreach (var indexedGroup in group.IndexedFieldGroups)
            {
                IndexedFieldGroups.Add(new ConfigurationViewIndexedFieldGroupVM(indexedGroup));
            }
            foreach (var subGroup in group.SubGroups)
            {
                SubGroups.Add(new ConfigurationViewSubGroupVM(subGroup));
            }
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            // Children are cleaned after the base, first the indexed groups and then the
            // subgroups; items that do not implement ICleanup are skipped.
            base.Cleanup();
            foreach (var indexedGroup in IndexedFieldGroups.OfType<ICleanup>())
            {
                indexedGroup.Cleanup();
            }
            foreach (var subGroup in SubGroups.OfType<ICleanup>())
            {
                subGroup.Cleanup();
            }
        }

        /// <summary>
        /// The group name
        /// </summary>
        public string Name { get; }
    }
}
