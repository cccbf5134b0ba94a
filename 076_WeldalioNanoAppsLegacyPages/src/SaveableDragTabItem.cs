using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
        AddRemoveAndAdjustMenu();
    }

    public SaveableDragTabItem(DragTabItemDataModel dataModel)
    {
        Height = 23d;
        MinHeight = 23d;
        MaxHeight = 23d;
        DataModel = dataModel;
        AddRemoveAndAdjustMenu();
    }

    /// <summary>
    /// The menu entries that take the tab off the strip and move its page to another section; the
    /// tab control (DragTabControl.RemoveItemCommand / AdjustItemCommand) raises OnRemoveItem and
    /// OnAdjustItem for them.
    /// </summary>
    private void AddRemoveAndAdjustMenu()
    {
        AddMenuItemDown(MenuEntry("移除", "Parent.RemoveItemCommand"), MenuEntry("调整至", "Parent.AdjustItemCommand"));
    }

    private MenuItem MenuEntry(string text, string commandPath)
    {
        var item = new MenuItem { Padding = new Thickness(2), Header = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(text, true) };
        item.SetBinding(MenuItem.CommandProperty, new Binding(commandPath) { Source = this });
        item.CommandParameter = this;
        return item;
    }
}
