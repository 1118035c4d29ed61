namespace RICBox.Core.ViewModels;

/// <summary>
/// View model of a live metadata field.
/// </summary>
public interface IMetadataLiveVM : IDataFieldLiveVM
{
}
