using System.Windows;
using Weldalio.Context;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages;

/// <summary>
/// Tab bound to a DragTabItemDataModel; QuoteName and FullName read and write the model directly,
/// so edits persist on save.
/// </summary>
public class SaveableDragTabItem : DragTabItem
{
    public DragTabItemDataModel DataModel { get; private set; }

    public string QuoteName
    {
        get => DataModel.Name;
        set => DataModel.Name = value;
    }

    public string FullName
    {
        get => DataModel.FullName;
        set => DataModel.FullName = value;
    }

    /// <summary>A tab that holds an embedded (Lumi) window's container rather than a page of this program.</summary>
    public bool IsLumiItem { get; set; }

    /// <summary>A Lumi tab shown as a preview, which a reload keeps apart from the saved tabs.</summary>
    public bool IsLumiPreview { get; set; }

    /// <summary>A leading tab that a reload of the saved tabs keeps in place and an insertion does not move.</summary>
    public bool IsFixed { get; set; }

    /// <summary>A tab whose menu offers removal only: it cannot be reset.</summary>
    public bool IsOnlyRemove
    {
        get => !ResetEnable;
        set => ResetEnable = !value;
    }

    public SaveableDragTabItem()
    {
        // Height is pinned at 23 so every tab in the strip has the same height.
        Height = 23d;
        MinHeight = 23d;
        MaxHeight = 23d;
        DataModel = new DragTabItemDataModel();
    }

    public SaveableDragTabItem(DragTabItemDataModel dataModel)
    {
        Height = 23d;
        MinHeight = 23d;
        MaxHeight = 23d;
        DataModel = dataModel;
    }
}
