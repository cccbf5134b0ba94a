/*
 * Builds a fixed-size settings window with a left menu of five header categories and a
 * GridHeaderSetting editor on the right. The constructor builds the layout, then selects the menu
 * entry that matches the board type passed in. That selection fires the change handler, which
 * loads the editor with the chosen entry's board type and caption. Both switching entries and
 * closing the window first call the editor's CheckHasUnSave, and a false result either reverts the
 * selection or cancels the close. _lastSelectedIndex remembers the last accepted entry so that a
 * refused switch can be undone.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Weldalio.CompositeControl;

public class GridHeaderSettingWindow : BusinessWindow
{
    /// <summary>
    /// Menu captions, where index i pairs with entry i of _listItemBoardTypeList; the loop in
    /// InitContentGrid indexes both lists with the same i, and the hard-coded indices in
    /// GetListMenuSelectIndex depend on this order.
    /// </summary>
    private static readonly List<string> _listItems = new List<string>
    {
        "自选",
        "期货",
        "套利",
        "股票",
        "外汇"
    };


    /// <summary>
    /// Board type stored in each menu item's Tag and handed to the editor when that entry is
    /// selected.
    /// </summary>
    private static readonly List<board_type> _listItemBoardTypeList = new List<board_type>
    {
        board_type.DYNAMIC_MY_SELF_SELECT_STOCK,
        board_type.MKTINDEX_DOMESTIC_FUTURE,
        board_type.SPREAD_VARIETY_LIST,
        board_type.STANDARD_STOCK,
        board_type.STANDARD_FOREXLAST
    };

    /// <summary>
    /// Used as both size and minimum size, and with ResizeMode.NoResize set in the constructor the
    /// window stays at 557 by 600.
    /// </summary>
    private static readonly double _windowHeight = 600;
    private static readonly double _windowWidth = 557;

    private GridHeaderSetting _columnHeaderSettingControl;
    /// <summary>
    /// Index of the last entry the editor accepted; it is -1 until the first selection goes
    /// through.
    /// </summary>
    private int _lastSelectedIndex = -1;

    private Grid _mainContainer;
    private ListBox _leftListMenu;

    public GridHeaderSettingWindow(board_type boardType)
    {
        // InitContentGrid contains no await, so it runs to completion synchronously and
        // _mainContainer is built before the next line uses it.
        InitContentGrid(boardType);
        DiyContentControl.Content = _mainContainer;

        Closing += GridHeaderSettingWindow_Closing;

        Title = "自选表头设置";
        Width = _windowWidth;
        MinWidth = _windowWidth;
        Height = _windowHeight;
        MinHeight = _windowHeight;

        ResizeMode = ResizeMode.NoResize;
    }

    /// <summary>
    /// The check happens only while a menu item is selected; a false result from CheckHasUnSave
    /// keeps the window open.
    /// </summary>
    private void GridHeaderSettingWindow_Closing(object sender, CancelEventArgs e)
    {
        if (_leftListMenu.SelectedItem is ListBoxItem)
            //确认列表表头是否变化了
            if (!_columnHeaderSettingControl.CheckHasUnSave())
            {
                e.Cancel = true;
                return;
            }
    }

    async private void InitContentGrid(board_type boardType)
    {
        _mainContainer = new Grid();
        // Two columns, a fixed 80-pixel menu and the editor taking the remaining width.
        _mainContainer.AddColumn(new GridLength(80, GridUnitType.Pixel));
        _mainContainer.AddColumn(new GridLength(1, GridUnitType.Star));
        _mainContainer.AddRow(new GridLength(1, GridUnitType.Star));

        _leftListMenu = new ListBox();
        // Subscribed before SelectedIndex is set at the end of this method, so the initial
        // selection also goes through the handler and loads the editor.
        _leftListMenu.SelectionChanged += LeftListMenu_SelectionChanged;

        var itemCount = _listItems.Count;
        for (var i = 0; i < itemCount; i++)
        {
            var listItem = _listItems[i];
            var listItemBoardType = _listItemBoardTypeList[i];
            _leftListMenu.Items.Add(CreateListBoxItem(listItem, listItemBoardType));
        }

        _leftListMenu.SetBackgroundKey(BrushKeys.Transparent);
        // A 1-pixel right border separates the menu from the editor.
        var containerBorder = new Border() { BorderThickness = new Thickness(0, 0, 1, 0) };
        containerBorder.SetBorderBrushKey(BrushKeys.L1);
        containerBorder.Child = _leftListMenu;

        _mainContainer.Children.Add(containerBorder);
        _mainContainer.SetChildColumnRow(_leftListMenu, 0, 0);

        // The editor must exist before SelectedIndex is set below, because the selection handler
        // calls into it.
        _columnHeaderSettingControl = new GridHeaderSetting();
        _mainContainer.Children.Add(_columnHeaderSettingControl);
        _mainContainer.SetChildColumnRow(_columnHeaderSettingControl, 1, 0);

        _leftListMenu.SelectedIndex = GetListMenuSelectIndex(boardType);
    }

    /// <summary>
    /// Maps a board type to a menu index through the header-editing board type that
    /// GridHeaderSchemeManager returns. STANDARD_STOCK and STANDARD_INDEX both land on 3, and any
    /// type not listed falls through to 0, the first entry. For example, STANDARD_FOREXLAST gives
    /// 4, which matches its position in _listItemBoardTypeList.
    /// </summary>
    private int GetListMenuSelectIndex(board_type boardType)
    {
        var selectIndex = 0;
        var headerBoardType = GridHeaderSchemeManager.Instance.GetEditHeaderBoardType(boardType);

        switch (headerBoardType)
        {
            case board_type.STANDARD_STOCK:
            case board_type.STANDARD_INDEX:
                selectIndex = 3;
                break;
            case board_type.STANDARD_FOREXLAST:
                selectIndex = 4;
                break;
            case board_type.MKTINDEX_DOMESTIC_FUTURE:
                selectIndex = 1;
                break;
            case board_type.SPREAD_VARIETY_LIST:
                selectIndex = 2;
                break;
            case board_type.DYNAMIC_MY_SELF_SELECT_STOCK:
                selectIndex = 0;
                break;
        }

        return selectIndex;
    }

    /// <summary>
    /// Each item shows its caption. Only the first three board types also get a 12-pixel icon with
    /// a tooltip naming the pages the setting applies to, so the stock and forex entries have no
    /// icon.
    /// </summary>
    private ListBoxItem CreateListBoxItem(string text, board_type boardType)
    {
        var listBoxItem = new ListBoxItem();
        listBoxItem.Tag = boardType;

        var wrapPanel = new WrapPanel();

        var textBlock = new TextBlock
        {
            Text = text,
            Height = 20,
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(0),
            Margin = new Thickness(15, 4, 0, 4)
        };

        wrapPanel.Children.Add(textBlock);

        if (boardType == board_type.DYNAMIC_MY_SELF_SELECT_STOCK)
        {
            var icon = new WeldalioIcon("GeometryGroup.Drawline.Tool.Illustration")
            {
                Width = 12,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            icon.ToolTip = "配置应用于自选、自选板块和最近浏览表头。";
            wrapPanel.Children.Add(icon);
        }
        else if (boardType == board_type.MKTINDEX_DOMESTIC_FUTURE)
        {
            var icon = new WeldalioIcon("GeometryGroup.Drawline.Tool.Illustration")
            {
                Width = 12,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            icon.ToolTip = "配置应用于国内期货、标准套利、外盘期货、黄金页面表头。";
            wrapPanel.Children.Add(icon);
        }
        else if (boardType == board_type.SPREAD_VARIETY_LIST)
        {
            var icon = new WeldalioIcon("GeometryGroup.Drawline.Tool.Illustration")
            {
                Width = 12,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };
            icon.ToolTip = "配置应用于自定义套利页面表头。";
            wrapPanel.Children.Add(icon);
        }

        listBoxItem.Content = wrapPanel;

        return listBoxItem;
    }

    /// <summary>
    /// The handler asks the editor before accepting a new entry, and on refusal it restores
    /// _lastSelectedIndex.
    /// </summary>
    private void LeftListMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        //修改未保存中，不允许修改listboxitem
        if (!_columnHeaderSettingControl.CheckHasUnSave())
        {
            // Unhooking the handler while resetting SelectedIndex keeps the reset from re-entering
            // it and calling CheckHasUnSave a second time.
            _leftListMenu.SelectionChanged -= LeftListMenu_SelectionChanged;
            _leftListMenu.SelectedIndex = _lastSelectedIndex;
            _leftListMenu.SelectionChanged += LeftListMenu_SelectionChanged;
            return;
        }

        _lastSelectedIndex = _leftListMenu.SelectedIndex;

        if (_leftListMenu.SelectedItem is ListBoxItem listBoxItem)
            if (listBoxItem.Tag is board_type boardType)
            {
                // The title is the caption at the selected index, and index 0 keeps the first
                // caption. For example, selecting index 2 passes SPREAD_VARIETY_LIST together with
                // _listItems[2].
                var title = _listItems[0];
                if (_leftListMenu.SelectedIndex > 0) title = _listItems[_leftListMenu.SelectedIndex];
                _columnHeaderSettingControl.LoadItemFromBoardType(boardType, title);
            }
    }
}
