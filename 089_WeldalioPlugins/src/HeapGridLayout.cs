using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The new-watch plug-in's board (used by NewWatchMTPlugin): 089's HeapGrid showing the
    /// key-statistics fields chosen for the market key (KeyStaticsConfigManager), headed by the plug-in's title bar.
    /// Its settings menu lists the market's fields, the chosen ones checked; checking one in or out saves the choice
    /// and tells the plug-in, which casts it to its other boards. 108's HeapGridLayout is an older form (QuoteFields
    /// and status-board XML) under Weldalio.Widgets.
    /// </summary>
    public class HeapGridLayout : BoxPanelShowViewBase, ISetMarkeKey, ISetHeaderVisibility, ITradeInterface
    {
        private readonly NewWatchMTPlugin _plugin;
        private readonly HeapGrid _heapGrid;
        private string _marketKey;
        private bool _itemConfigEnable;
        private MenuItem _editMenuItem;

        /// <summary>Raised when the user changed the fields of a market: its key and its fields in order.</summary>
        public event Action<string, ICollection<KeyStaticsItem>> UpdateDisplayField;

        public HeapGridLayout(NewWatchMTPlugin plugin)
        {
            _plugin = plugin;
            _heapGrid = new HeapGrid(plugin);
            Content = _heapGrid;
        }

        public override UIElement GridView => _heapGrid;

        public override UIElement HeaderLayout => _plugin.MTPluginTitleBar;

        public Visibility HeaderVisibility
        {
            get => HeaderLayout?.Visibility ?? Visibility.Collapsed;
            set
            {
                if (HeaderLayout != null)
                {
                    HeaderLayout.Visibility = value;
                }
            }
        }

        public bool IsDataFromSuperTradeCache
        {
            get => _heapGrid.IsDataFromSuperTradeCache;
            set => _heapGrid.IsDataFromSuperTradeCache = value;
        }

        public DateTime CurTime
        {
            get => _heapGrid.CurTime;
            set => _heapGrid.CurTime = value;
        }

        /// <summary>Shows the fields chosen for the market (the system's until the user edits them).</summary>
        public void SetMarkeKey(string marketKey)
        {
            _marketKey = marketKey;
            KeyStaticsItems = KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(marketKey).ToList();
            FillFieldItems();
        }

        /// <summary>Whether the fields may be edited (the plug-in allows it for A shares, USTM and convertible bonds).</summary>
        public void SetItemConfigEnable(bool enable)
        {
            _itemConfigEnable = enable;
            if (_editMenuItem != null)
            {
                _editMenuItem.IsEnabled = enable;
            }
        }

        /// <summary>Shows at most that many lines of fields; -1 shows them all.</summary>
        public void SetDisplayLines(int lineCount)
        {
            _heapGrid.SetDisplayLines(lineCount);
        }

        /// <summary>Another board changed the fields of a market: shown here when it is this board's market.</summary>
        public void UpdateFileds(string marketKey, ICollection<KeyStaticsItem> fields)
        {
            if (marketKey == _marketKey)
            {
                KeyStaticsItems = fields;
                FillFieldItems();
            }
        }

        public void CreateSettingMenu(ContextMenu contextMenu)
        {
            _editMenuItem = new MenuItem { IsEnabled = _itemConfigEnable };
            _editMenuItem.set_header_text("KeyStatistics.EditIndicator");
            contextMenu.Items.Add(_editMenuItem);
            FillFieldItems();
        }

        private void FillFieldItems()
        {
            if (_editMenuItem == null || _marketKey == null)
            {
                return;
            }
            _editMenuItem.Items.Clear();
            var manager = KeyStaticsConfigManager.KeyStaticsManagerInstance;
            var selected = manager.GetUserSelectedConfig(_marketKey).ToList();
            foreach (var item in selected.Concat(manager.GetUserAvaibleConfig(_marketKey)).ToList())
            {
                var menuItem = new MenuItem
                {
                    Header = Languages.GetCurrentLanguageText(item.Name, true),
                    IsCheckable = true,
                    IsChecked = selected.Contains(item),
                    StaysOpenOnClick = true,
                    Tag = item
                };
                menuItem.Click += FieldItem_Click;
                _editMenuItem.Items.Add(menuItem);
            }
        }

        /// <summary>A checked field is added after the chosen ones, an unchecked one leaves them.</summary>
        private void FieldItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var item = (KeyStaticsItem)menuItem.Tag;
            var manager = KeyStaticsConfigManager.KeyStaticsManagerInstance;
            var selected = manager.GetUserSelectedConfig(_marketKey).Where(each => !each.Equals(item)).ToList();
            if (menuItem.IsChecked)
            {
                selected.Add(item);
            }
            manager.IndicatorChanged(selected, _marketKey);
            KeyStaticsItems = selected;
            UpdateDisplayField?.Invoke(_marketKey, selected);
        }
    }
}
