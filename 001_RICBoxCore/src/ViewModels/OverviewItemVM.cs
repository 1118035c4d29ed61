using JaldeVia.UI.Core;

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Defines the item to display in the overview export
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OverviewItemVM : ViewModelBase
    {
        private string _category;

        public ObservableCollection<OverviewItemPair> Items { get; set; } = new ObservableCollection<OverviewItemPair>();
        public string Category { get => _category; set => Set(ref _category, value); }

        public override string ToString()
        {
            // A null category shows as "Category" in the text, for example "Category (3 items)".
            return $"{Category ?? "Category"} ({Items.Count} items)";
        }
    }

    /// <summary>
    /// Defines a key, value pair of data fields
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OverviewItemPair
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            // A null name or value is replaced by a placeholder, for example "Name: Value".
            return (Name ?? "Name") + ": " + (Value ?? "Value");
        }
    }
}
