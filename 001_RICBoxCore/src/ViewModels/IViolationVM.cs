/*
 * A violation as shown in the UI, tied to its field's view-model.
 */
namespace RICBox.Core.ViewModels;

using RICBox.Core;
using System;

public interface IViolationVM
{
    IDataFieldLiveVM DataField { get; }
    string Message { get; }
    ViolationType Type { get; }
    bool IsWarning { get; }
}
