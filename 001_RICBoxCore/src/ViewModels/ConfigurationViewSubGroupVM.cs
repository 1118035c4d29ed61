using System.Diagnostics;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Declares the view subgroup json object
    /// </summary>
    [DebuggerDisplay("Configuration View SubGroup VM ({Name})")]
    public class ConfigurationViewSubGroupVM : ViewModelBase, IConfigurationViewSubGroupVM
    {
        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationViewSubGroupVM"/>
        /// </summary>
        /// <param name="subgroup">The original subgroup declaration</param>
        public ConfigurationViewSubGroupVM(IConfigurationViewSubGroup subgroup)
        {
            Name = subgroup.Name;
            // The list comes from the subgroup declaration, with no copy made.
            DataFields = subgroup.DataFields;
        }

        /// <summary>
        /// The subgroup name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The data fields pertaining to this subgroup
        /// </summary>
        public List<string> DataFields { get; }
    }
}
