/*
 * View-model root of a configuration view: a name, groups and composites.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RICBox.Core.ViewModels;

public interface IConfigurationViewVM : INotifyPropertyChanged
{
    string Name { get; }
    List<IConfigurationViewGroupVM> Groups { get; }
    List<IConfigurationViewCompositeVM> Composites { get; }
}
