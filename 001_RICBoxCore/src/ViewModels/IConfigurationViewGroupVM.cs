/*
 * View-model forms of a configuration view group, indexed field group and subgroup, each raising
 * PropertyChanged. A group holds field names plus nested indexed groups and subgroups, and those
 * two hold only names.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RICBox.Core.ViewModels;

public interface IConfigurationViewGroupVM : INotifyPropertyChanged
{
    string Name { get; }
    List<string> DataFields { get; }
    List<IConfigurationViewIndexedFieldGroupVM> IndexedFieldGroups { get; }
    List<IConfigurationViewSubGroupVM> SubGroups { get; }
}

public interface IConfigurationViewIndexedFieldGroupVM : INotifyPropertyChanged
{
    string Name { get; }
    Dictionary<int, List<string>> DataFields { get; }
}

public interface IConfigurationViewSubGroupVM : INotifyPropertyChanged
{
    string Name { get; }
    List<string> DataFields { get; }
}
