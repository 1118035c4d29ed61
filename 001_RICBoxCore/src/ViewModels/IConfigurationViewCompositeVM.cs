/*
 * View-model form of a per-device configuration view composite that raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RICBox.Core.ViewModels;

public interface IConfigurationViewCompositeVM : INotifyPropertyChanged
{
    string Name { get; }
    string DeviceId { get; }
    string View { get; }
    string Documentation { get; }
    List<IConfigurationViewGroupVM> Groups { get; }
}
