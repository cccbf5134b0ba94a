/*
 * Builds a horizontal strip of three feature icons plus a menu button, and turns clicks on them
 * into open or close requests sent through LeftSideBarChangeCommand to the main window. The open
 * feature is tracked in _selectedFeatureKey. It is updated from LegacySideBarSelectionChangedEvent
 * messages and from context-menu clicks, and is saved under "LumiSideBarItem". Icon colours follow
 * that key. Loaded must be called to reopen the saved feature and, if the saved flag allows, to
 * register with GlobalTimers. The timer callback then shows a one-time tip bubble.
 */
using GlobalTimers = Weldalio.Core.GlobalTimers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Widgets;

internal sealed class LegacySideBarFeatureMenu : ITimerCallBackSettable
{
    /// <summary>
    /// Outer panel, exposed through Button. LastChildFill is false, so each child docked right
    /// keeps its own width instead of the last one stretching.
    /// </summary>
    private readonly DockPanel _sideBarMenu;
    private readonly Label _button;
    /// <summary>
    /// Icons keyed by feature key, used only for recolouring. It holds just the three icon
    /// features, not the entries in Features.
    /// </summary>
    private readonly Dictionary<string, WeldalioIcon> _sideBarMenuItems = new();
    /// <summary>
    /// Key of the feature currently open, or null when none is open.
    /// </summary>
    private string? _selectedFeatureKey;
    private BubbleWrapper? _tipBubble;

    /// <summary>
    /// Feature keys offered only through the context menu built in ShowMenu, separate from the
    /// three icon features.
    /// </summary>
    private static readonly IReadOnlyList<string> Features = new[]
    {
        "LeftSideBar.Diagnosis",
        "LeftSideBar.MiniApp",
        "LeftSideBar.Decision"
    };

    public LegacySideBarFeatureMenu(double height)
    {
        _sideBarMenu = new DockPanel { LastChildFill = false, Height = height };

        _button = new Label
        {
            Padding = new Thickness(10, 0, 0, 0),
            Content = new WeldalioIcon("DrawingGroup.LeftSideBar.Menu")
            {
                SizePattern = IconSizePattern.ImgTextVt,
                IconStretch = Stretch.None
            },
            VerticalContentAlignment = VerticalAlignment.Center,
            Height = height
        };

        // Every child is docked Right, so children stack leftward from the right edge in the order
        // they are added. The menu button sits rightmost, followed by Lgt, NewxBox and Watch.
        _sideBarMenu.AddChild(_button, Dock.Right);
        CreateSideBarMenuItem("LeftSideBar.Lgt", "DrawingGroup.Claw.Stocks");
        CreateSideBarMenuItem("LeftSideBar.NewxBox", "DrawingGroup.Claw.News");
        CreateSideBarMenuItem("LeftSideBar.Watch", "DrawingGroup.Claw.Watach");

        _button.MouseLeftButtonDown += ShowMenu;

        // If no aggregator exists, no selection events arrive and icons are never recoloured from
        // outside.
        AggregatorInstance.EventAggregator?.Subscribe<LegacySideBarSelectionChangedEvent>(OnSelectionChanged);
    }

    private void CreateSideBarMenuItem(string feature, string geometryKey)
    {
        var icon = new WeldalioIcon(geometryKey)
        {
            IconStretch = Stretch.None,
            Tag = feature,
            Height = 16,
            Width = 16,
            Margin = new Thickness(10, 0, 0, 0)
        };
        icon.MouseDown += OnMouseDown;

        // Indexer assignment lets a repeated key replace the earlier dictionary entry, while both
        // icons stay in the panel.
        _sideBarMenuItems[feature] = icon;
        _sideBarMenu.AddChild(icon, Dock.Right);

        var toolTip = new TextBlock();
        toolTip.set_ui_text(feature);

        icon.ToolTip = toolTip;
        ToolTipService.SetShowDuration(icon, 3000);
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Relies on the string Tag set in CreateSideBarMenuItem.
        if (sender is not WeldalioIcon { Tag: string feature })
            return;

        var args = new LeftSideBarChangeEventArgs
        {
            BtnName = feature,
            IsOpen = _selectedFeatureKey != feature,
            IsBottomMenu = true,
            UpdateSetting = true
        };

        // _selectedFeatureKey is left unchanged here. It changes only in OnSelectionChanged or the
        // context-menu handlers.
        ConsoleCommands.LeftSideBarChangeCommand.command.Execute(args, System.Windows.Application.Current.MainWindow);
    }

    public void TimerElapedCallBack()
    {
        // Unregistering first makes the callback run once per registration.
        GlobalTimers.Instance.UnRegistry(this);

        if (_sideBarMenu == null)
            return;

        _tipBubble = new BubbleWrapper(
            _sideBarMenu,
            null,
            PositionType.Left,
            PositionType.Bottom,
            true)
        {
            TimeoutValue = 5d,
            CloseType = BubbleCloseType.Default
                        | BubbleCloseType.TimerTimeout
                        | BubbleCloseType.Leave,
            ShowCloseButton = true,
            TitleFontSize = FontKeys.Small,
            XOffset = 2
        };

        _tipBubble.SetTitleByKey("Claw.SideBarTip");
        _tipBubble.Show();
        // Saving "false" makes the TryParse in Loaded yield false next time, so the tip is never
        // scheduled again.
        WeldalioFunctionManager.instance.SetValue("LumiSideBarItemTip", "false", true);
    }

    public void Loaded()
    {
        // A missing or unparseable value makes TryParse fail, so only a stored "true" (any letter
        // case) schedules the tip.
        if (bool.TryParse(WeldalioFunctionManager.instance.GetValue("LumiSideBarItemTip"), out var showTip)
            && showTip)
        {
            GlobalTimers.Instance.Registry(this, 60);
        }

        var selectedFeature = WeldalioFunctionManager.instance.GetValue("LumiSideBarItem");
        // A cleared selection is saved as "" by OnSelectionChanged, so nothing is reopened.
        if (string.IsNullOrEmpty(selectedFeature))
            return;

        var args = new LeftSideBarChangeEventArgs
        {
            BtnName = selectedFeature,
            IsOpen = true,
            IsBottomMenu = true,
            UpdateSetting = true
        };

        ConsoleCommands.LeftSideBarChangeCommand.command.Execute(args, System.Windows.Application.Current.MainWindow);
    }

    private void UpdateSideBarMenuItemStatus()
    {
        foreach (var pair in _sideBarMenuItems)
        {
            // The selected icon gets T2 and the others get C2. When the selection is a menu-only
            // feature, no key matches and every icon gets C2.
            pair.Value.IconFillKey = pair.Key == _selectedFeatureKey
                ? BrushKeys.T2
                : BrushKeys.C2;
        }
    }

    public FrameworkElement Button => _sideBarMenu;

    private void OnSelectionChanged(LegacySideBarSelectionChangedEvent? args)
    {
        if (args == null || string.IsNullOrEmpty(args.FeatureKey))
            return;

        // A deselect clears the key only if it names the current feature, so a stale deselect of
        // another feature keeps the newer selection.
        if (args.IsSelected)
            _selectedFeatureKey = args.FeatureKey;
        else if (_selectedFeatureKey == args.FeatureKey)
            _selectedFeatureKey = null;

        WeldalioFunctionManager.instance.SetValue("LumiSideBarItem", _selectedFeatureKey ?? "", true);
        // Queuing on the panel's dispatcher at Input priority runs the recolour on the UI thread,
        // whatever thread raised the event.
        _sideBarMenu.Dispatcher.BeginInvoke(new Action(UpdateSideBarMenuItemStatus), DispatcherPriority.Input);
    }

    private void ShowMenu(object? sender, MouseButtonEventArgs args)
    {
        // A new menu is built on each click, so its check marks reflect the current selection.
        var menu = new ContextMenu();

        foreach (var menuItem in Features)
        {
            var currentFeature = menuItem;
            var item = new MenuItem();
            item.set_header_text(currentFeature);
            item.IsCheckable = true;
            item.IsChecked = currentFeature == _selectedFeatureKey;
            item.Click += (_, _) =>
            {
                // Clicking the already-selected feature closes it instead of reopening it.
                if (_selectedFeatureKey == currentFeature)
                {
                    var closeArgs = new LeftSideBarChangeEventArgs
                    {
                        BtnName = currentFeature,
                        IsOpen = false,
                        IsBottomMenu = true,
                        UpdateSetting = true
                    };
                    ConsoleCommands.LeftSideBarChangeCommand.command.Execute(closeArgs, System.Windows.Application.Current.MainWindow);
                    _selectedFeatureKey = null;
                    // A checkable MenuItem toggles IsChecked itself on click. The queued
                    // assignment runs afterwards and forces the final state.
                    item.Dispatcher.BeginInvoke(new Action(() => item.IsChecked = false), DispatcherPriority.Input);
                    return;
                }

                // Before opening a feature, the main widget is sent to the current page with null
                // arguments.
                ModuleHost.Product.MainWidget.GotoPage(
                    ModuleHost.CurrentPageName,
                    (KeyboardElfResultCastArgs?)null);

                var openArgs = new LeftSideBarChangeEventArgs
                {
                    BtnName = currentFeature,
                    IsOpen = true,
                    IsBottomMenu = true,
                    UpdateSetting = true
                };
                ConsoleCommands.LeftSideBarChangeCommand.command.Execute(openArgs, System.Windows.Application.Current.MainWindow);
                _selectedFeatureKey = currentFeature;
                item.Dispatcher.BeginInvoke(new Action(() => item.IsChecked = true), DispatcherPriority.Input);
                // Only the open path recolours the icons immediately.
                UpdateSideBarMenuItemStatus();
            };

            menu.Items.Add(item);
        }

        menu.PlacementTarget = _button;
        menu.Placement = PlacementMode.Right;
        menu.IsOpen = true;
        // Marking the event handled stops the mouse-down from routing further.
        args.Handled = true;
    }
}
