/*
 * Plain data types for module UI events and entries. The JSON-attributed types map to lower
 * camel-case property names for System.Text.Json, and the rest are bare property bags filled and
 * read by other code. ClientDirectoryEntry refers to itself through Children, so one instance can
 * be the root of a tree of any depth.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk.ModuleModel;

public class LumiEntry
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("isSelected")]
    public bool IsSelected { get; set; }
}

public class ClientDirectoryEntry
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    /// <summary>
    /// There is no initializer, so Children is null until it is assigned or filled from JSON; an
    /// entry with no children may hold either null or an empty list.
    /// </summary>
    [JsonPropertyName("children")]
    public List<ClientDirectoryEntry> Children { get; set; }
}

public class ShowTradeMenuEvent
{
    public double ScreenX { get; set; }
    public double ScreenY { get; set; }
}

public class LumiDebugWindowEvent
{
    /// <summary>
    /// nint is a native-sized integer, so the handle is 32 or 64 bits depending on the process.
    /// </summary>
    public nint Handle { get; set; }
    public string PageName { get; set; }
    public string ArtifactId { get; set; }
    public string Title { get; set; }
    public bool IsPreview { get; set; }
    public bool IsSelected { get; set; }
}

public class CustomPageEvent
{
    public string PageName { get; set; }
    public string Title { get; set; }
    public string PageUnique { get; set; }
    public bool Remove { get; set; }
    public bool PageSort { get; set; }
}

public class ExpandPageEvent
{
    public string PageName { get; set; }
    public string Title { get; set; }
}

public class ClawEntryEvent
{
    public string EntryName { get; set; }
    public string ArtifactId { get; set; }
    public int Action { get; set; }
}

public class ClawTabEvent
{
    public string ClawTabName { get; set; }
    public bool HideTabPage { get; set; }
    public bool RestoreTabPage { get; set; }
    public string ArtifactId { get; set; }
    public bool IsSwitch { get; set; }
}

public class ClawContainerEvent
{
    public bool Visible { get; set; }
}
