/*
 * Exposes violation view-models as an observable collection for binding.
 */
using System.Collections.ObjectModel;

namespace RICBox.Core.ViewModels;

public interface IViolationCollectorVM
{
    ObservableCollection<IViolationVM> Violations { get; }
}
