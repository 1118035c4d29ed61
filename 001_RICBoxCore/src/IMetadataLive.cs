namespace RICBox.Core;

/// <summary>
/// A live data field that is not tied to register bits (a metadata field).
/// </summary>
public interface IMetadataLive : IDataFieldLive
{
}
