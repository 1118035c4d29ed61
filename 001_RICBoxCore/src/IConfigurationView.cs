/*
 * A configuration view is a tree of names: the view holds groups and per-device composites, and
 * each composite holds its own groups. A group lists data field names directly, in subgroups, and
 * in indexed groups.
 */
namespace RICBox.Core;

using System.Collections.Generic;

public interface IConfigurationView
{
    string Name { get; }
    List<IConfigurationViewGroup> Groups { get; }
    List<IConfigurationViewComposite> Composites { get; }
}

public interface IConfigurationViewComposite
{
    string Name { get; }
    string DeviceId { get; }
    string View { get; }
    string Documentation { get; }
    List<IConfigurationViewGroup> Groups { get; }
}

public interface IConfigurationViewGroup
{
    string Name { get; }
    List<string> DataFields { get; }
    List<IConfigurationViewIndexedFieldGroup> IndexedFieldGroups { get; }
    List<IConfigurationViewSubGroup> SubGroups { get; }
}

public interface IConfigurationViewIndexedFieldGroup
{
    string Name { get; }
    /// <summary>
    /// Each integer key maps to its own separate list of data field names.
    /// </summary>
    Dictionary<int, List<string>> DataFields { get; }
}

public interface IConfigurationViewSubGroup
{
    string Name { get; }
    List<string> DataFields { get; }
}
