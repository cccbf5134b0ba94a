/*
 * Builds a collapsible group of field rows: a header bar with an expand arrow, a name and an add
 * icon, above a hidden list holding one DataItemPanel2 per field. Clicking the arrow or the name
 * shows or hides the list and swaps the arrow icon. Each row shows a minus icon when its
 * definition is in the list given to SetImage and a plus icon otherwise. A click on a row goes
 * through ClickImage to ClickHandler along with that flag. InitDataItems rebuilds the rows, and
 * SetImage must follow it before any row shows an icon.
 */
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Weldalio.Sdk;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;

public class HeaderPanel2 : UserControl
{
    private WeldalioIcon detailimage = new WeldalioIcon("DrawingGroup.DiyRight");
    private WeldalioIcon downimage = new WeldalioIcon("DrawingGroup.DiyDown");
    private WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.BlueCircleAdd", "Brush.ImageBlue", "WeldalioIcon.MouseOver.Fill");

    private bool _IsHeader;
    public bool IsHeader { get { return _IsHeader; } }
    /// <summary>
    /// Holds the list passed as Allfields to the constructor; InitDataItems does not update it.
    /// </summary>
    public List<RelatedQuotationDefinition> fields;
    /// <summary>
    /// Read at each click, not at construction, so it can be assigned after the panel is built;
    /// while it is null, row clicks do nothing.
    /// </summary>
    public DiyClickEventHandler? ClickHandler = null;
    public RoutedEventHandler? AddImgHandler = null;
    public Label AddImgLable;
    /// <summary>
    /// Row panels in field order, kept in step with DataPanel's children so SetImage can reach
    /// every row.
    /// </summary>
    private List<DataItemPanel2> DiyItemPanleList = new List<DataItemPanel2>();
    public Label HeaderNameBlock = new Label();
    /// <summary>
    /// Starts collapsed, so the rows appear only after the first click on the arrow or the name.
    /// </summary>
    private DockPanel DataPanel = new DockPanel { Visibility = Visibility.Collapsed };
    public HeaderPanel2(string name, List<RelatedQuotationDefinition> Allfields, List<RelatedQuotationDefinition> ExistFields)
    {

        Focusable = false;
        addimage.Width = 14;

        detailimage.Width = 12;
        detailimage.Height = 12;
        downimage.Width = 12;
        downimage.Height = 12;

        fields = Allfields;

        // Rows are built before SetImage runs below, because SetImage only walks the rows already
        // in DiyItemPanleList.
        InitDataItems(Allfields, ExistFields);

        HeaderNameBlock.Content = name;
        HeaderNameBlock.SetForegroundKey("Brush.ImageBlue");

        var DetailImgLable = new Label
        {
            Content = detailimage,
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 5, 0),
        };

        AddImgLable = new Label
        {
            Content = addimage,
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 12, 0),
            HorizontalAlignment = HorizontalAlignment.Right
        };

        DockPanel.SetDock(DetailImgLable, Dock.Left);
        DockPanel.SetDock(HeaderNameBlock, Dock.Left);
        DockPanel.SetDock(AddImgLable, Dock.Right);

        // With LastChildFill off, the right-docked add icon stays at the right edge instead of
        // stretching over the space after the name.
        var HeaderPanel = new DockPanel { LastChildFill = false };

        HeaderPanel.Children.Add(DetailImgLable);
        HeaderPanel.Children.Add(HeaderNameBlock);
        HeaderPanel.Children.Add(AddImgLable);

        HeaderPanel.SetBackgroundKey("Brush.Bar");

        var MainContent = new DockPanel();
        DockPanel.SetDock(HeaderPanel, Dock.Top);

        // The header docks to the top, and DataPanel, added last, fills the rest of MainContent.
        MainContent.Children.Add(HeaderPanel);
        MainContent.Children.Add(DataPanel);

        // Gives each new row its icon; until IsMinsImge is set, a row's ImgLab has no content.
        SetImage(ExistFields);

        DetailImgLable.PreviewMouseDown += (sender, e) =>
        {
            // Toggles from the current state: Visible becomes Collapsed and anything else becomes
            // Visible. The arrow then follows the new state, pointing down when open and right
            // when closed.
            var visible = (DataPanel.Visibility == Visibility.Visible);
            DataPanel.Visibility = (visible) ? Visibility.Collapsed : Visibility.Visible;
            visible = (DataPanel.Visibility == Visibility.Visible);
            DetailImgLable.Content = (visible) ? downimage : detailimage;
        };

        HeaderNameBlock.PreviewMouseDown += (sender, e) =>
        {
            // Re-raises the same mouse event on the arrow label so that its handler above runs,
            // which makes a click on the name toggle the list too.
            DetailImgLable.RaiseEvent(e);
        };
        Margin = new Thickness(0, 5, 0, 0);
        Content = MainContent;
    }

    /// <summary>
    /// Clears both the panel and the row list first, so a repeated call replaces the rows instead
    /// of adding to them. New rows carry no icon until SetImage is called.
    /// </summary>
    public void InitDataItems(List<RelatedQuotationDefinition> _fields, List<RelatedQuotationDefinition> ExitFields)
    {
        DataPanel.Children.Clear();
        DiyItemPanleList.Clear();

        var i = 0;
        foreach (var item in _fields)
        {
            // ClickImage is passed in as the row's handler, so every row click is routed back to
            // this panel.
            var p = new DataItemPanel2(item, ClickImage)
            {
                Padding = new Thickness(2, 2, 2, 2)
            };

            Grid.SetRow(p, i);

            var listitem = new ListBoxItem();

            // Overrides, for this item only, the brush the theme looks up under that key, so a
            // selected item in an unfocused list uses the mouse-over background.
            listitem.Resources["ListBoxItem.SelectedInactive.Background"] = Theme.ResourceBrush("Item.MouseOver.Background");

            listitem.Content = p;
            listitem.Padding = new Thickness(2, 2, 0, 2);
            // Docking every item to the top stacks the rows in field order.
            DockPanel.SetDock(listitem, Dock.Top);

            DataPanel.Children.Add(listitem);

            DiyItemPanleList.Add(p);
            i++;
        }

    }

    /// <summary>
    /// Passes the row's current IsMinsImge to ClickHandler: true if the field was in the set given
    /// to SetImage, false if not. The icon is not flipped here and changes only when SetImage runs
    /// again. Senders that are not DataItemPanel2 are ignored.
    /// </summary>
    private void ClickImage(object sender, System.EventArgs e)
    {
        var temp = sender as DataItemPanel2;
        if (ClickHandler == null || temp == null) return;
        ClickHandler(sender, temp.IsMinsImge);
    }

    public void SetImage(List<RelatedQuotationDefinition> ExitFields)
    {
        foreach (var ele in DiyItemPanleList)
        {
            // Membership is tested with List.Contains, so a match depends on the definition type's
            // Equals; a row whose definition is absent gets the add icon.
            ele.IsMinsImge = ExitFields.Contains(ele.definition);
        }
    }

}

/// <summary>
/// One row: the field's display name on the left and an add or minus icon on the right. A left
/// mouse press anywhere on the row calls the handler given to the constructor.
/// </summary>
public class DataItemPanel2 : UserControl
{
    public RelatedQuotationDefinition definition;

    public Label ImgLab = new Label
    {
        Margin = new Thickness(0, 0, 10, 0),
        VerticalAlignment = VerticalAlignment.Center,
        Padding = new Thickness(0)
    };

    private WeldalioIcon delimage = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
    private WeldalioIcon addimage = new WeldalioIcon("DrawingGroup.BlueCircleAdd", "Brush.ImageBlue", "WeldalioIcon.MouseOver.Fill");
    private RoutedEventHandler ClickHandler;

    private bool _IsMinsImge;
    /// <summary>
    /// Setting it swaps the icon, with true showing delimage and false showing addimage. The
    /// backing field starts false with no icon until the setter runs.
    /// </summary>
    public bool IsMinsImge
    {
        get { return _IsMinsImge; }
        set
        {
            if (value)
            {
                ImgLab.Content = delimage;
            }
            else
            {
                ImgLab.Content = addimage;
            }
            _IsMinsImge = value;
        }
    }

    public DataItemPanel2(RelatedQuotationDefinition item, RoutedEventHandler? handler = null)
    {
        VerticalAlignment = VerticalAlignment.Center;
        // LastChildFill is off so the name stays at the left and the icon at the right, with free
        // space between them.
        var DockList = new DockPanel { LastChildFill = false };
        delimage.Width = 14;
        addimage.Width = 14;

        definition = item;
        ClickHandler = handler;
        // related_obj must be an IwencaiField; otherwise temp is null and reading DisplayName
        // below throws.
        var temp = (item.related_obj as IwencaiField);


        var DataLable = new ShowTipTextBlock { Text = temp.DisplayName };
        DataLable.Margin = new Thickness(5, 0, 0, 0);
        DataLable.Width = 110;
        DockPanel.SetDock(ImgLab, Dock.Right);
        DockPanel.SetDock(DataLable, Dock.Left);

        DockList.Children.Add(DataLable);
        DockList.Children.Add(ImgLab);

        // A preview handler runs as the press tunnels down, before any child element can mark it
        // handled.
        PreviewMouseLeftButtonDown += DoHandler;
        this.Loaded += (sender, e) =>
        {
            // Copies the parent's width once, on load. Parent must be a FrameworkElement, and
            // later resizes of the parent are not followed.
            this.Width = (this.Parent as FrameworkElement).ActualWidth;
        };
        // A transparent brush, unlike no background, makes the empty parts of the row
        // hit-testable, so a click in the gap between name and icon still counts.
        this.Background = System.Windows.Media.Brushes.Transparent;
        Content = DockList;
    }

    private void DoHandler(object sende, MouseEventArgs e)
    {
        ClickHandler?.Invoke(this, e);
    }

}
