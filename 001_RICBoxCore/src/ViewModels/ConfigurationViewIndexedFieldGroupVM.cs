using System.Diagnostics;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Declares the view group json object
    /// </summary>
    [DebuggerDisplay("Configuration View Indexed Group VM ({Name})")]
    public class ConfigurationViewIndexedFieldGroupVM : ViewModelBase, IConfigurationViewIndexedFieldGroupVM
    {
        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationViewIndexedFieldGroupVM"/>
        /// </summary>
        /// <param name="group">The original indexed group declaration</param>
        public ConfigurationViewIndexedFieldGroupVM(IConfigurationViewIndexedFieldGroup group)
        {
            Name = group.Name;
            // The dictionary is shared with the declaration rather than copied; when indexed
            // fields occur only once, they sit under key 0.
            DataFields = group.DataFields;
        }

        /// <summary>
        /// The group name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The data fields pertaining to this indexed group. Single occurrence of indexed data fields
        /// will live under key 0.
        /// </summary>
        public Dictionary<int, List<string>> DataFields { get; }
    }
}
