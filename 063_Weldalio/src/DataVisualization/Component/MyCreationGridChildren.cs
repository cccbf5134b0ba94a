/*
 * Builds the indicator workshop tab that lists the user's own scripts. A tab control holds a
 * scrollable list with one MyCreationListItem row per script from PineScriptManagerImpl whose
 * Owner is not "system". The list reloads when scripts change, and the whole layout is rebuilt on
 * a language change and on the first load after an unload. Favourite stars refresh each time the
 * control becomes visible. Deleting a row asks for confirmation and removes an installed indicator
 * from the chart list through IndicatorUpdateHelper. It raises the uninstall event when that
 * succeeds, then deletes the script and shows a result tip.
 */
using IntallType = Weldalio.Widgets.IntallType;
using PageNames = Weldalio.Context.Misc.PageNames;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Component
{
    public class MyCreationGridChildren : UserControl
    {
        /// <summary>
        /// Root content; it is cleared and refilled whenever the layout is rebuilt.
        /// </summary>
        private DockPanel main_dock = new DockPanel();
        private WeldalioTabControl WatchAssist;
        private LineTopTabItem myCreationTab;
        private List<IndexCard> UsersCards = new List<IndexCard>(); //!< 用户指标
        public event SetUpHappended setUpHappended;
        private WeldalioWindow parent;
        /// <summary>
        /// Rows of the list currently shown, replaced on every list build and used by
        /// RefreshAllStars.
        /// </summary>
        private readonly List<MyCreationListItem> _listItems = new List<MyCreationListItem>();

        public MyCreationGridChildren(WeldalioWindow parent, SetUpHappended setUpHappended)
        {
            this.parent = parent;
            this.setUpHappended = setUpHappended;

            // Subscribes to a singleton, the visibility change and a static event. The singleton and
            // static subscriptions are removed on unload and added again on load.
            Singleton<PineScriptManagerImpl>.GetInstance().ScriptChanged += OnScriptChanged;
            IsVisibleChanged += OnIsVisibleChanged;
            Languages.LanguageChanged += OnLanguageChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            
            CreateDefaultLayout();
        }

        /// <summary>
        /// Set on unload. The next load then rebuilds the tab from scratch instead of reusing the
        /// old content.
        /// </summary>
        private bool _detached;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var manager = Singleton<PineScriptManagerImpl>.GetInstance();
            // Removing before adding keeps a single handler when Loaded follows the constructor's
            // own subscription.
            manager.ScriptChanged -= OnScriptChanged;
            manager.ScriptChanged += OnScriptChanged;
            Languages.LanguageChanged -= OnLanguageChanged;
            Languages.LanguageChanged += OnLanguageChanged;
            if (_detached)
            {
                _detached = false;
                // Both containers are cleared before rebuilding, so the old tab control is not
                // left docked next to the new one.
                WatchAssist.Items.Clear();
                main_dock.Children.Clear();
                CreateDefaultLayout();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Singleton<PineScriptManagerImpl>.GetInstance().ScriptChanged -= OnScriptChanged;
            Languages.LanguageChanged -= OnLanguageChanged;
            _detached = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 用户切到指标工坊 tab 时，清除缓存并刷新收藏状态
            if ((bool)e.NewValue)
            {
                // Only becoming visible triggers this; hiding does nothing.
                IndicatorConfigManager.Instance.ClearCandleCache();
                RefreshAllStars();
            }
        }

        private void OnLanguageChanged(string lang_id)
        {
            // Queued on the application dispatcher rather than run inline. The rebuild reloads the
            // data and re-reads the localized header texts.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (WatchAssist != null)
                {
                    WatchAssist.Items.Clear();
                    main_dock.Children.Clear();
                }
                
                CreateDefaultLayout();
            }));
        }

        public void RefreshAllStars()
        {
            foreach (var item in _listItems)
            {
                item.UpdateStar();
            }
        }

        private void OnScriptChanged(object sender, EventArgs e)
        {
            // Queued on the dispatcher; the candle cache is cleared before the list is reloaded
            // from the script manager.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IndicatorConfigManager.Instance.ClearCandleCache();
                RefreshList();
            }));
        }

        private void RefreshList()
        {
            // Only the tab's content is replaced, so the tab control and its selection stay.
            // Before the tab exists, only the data reloads.
            LoadData();
            if (myCreationTab != null)
            {
                myCreationTab.Content = CreateIndicatorList(UsersCards);
            }
        }

        private void CreateDefaultLayout()
        {
            // A new tab control is created on every call, so callers that rebuild must clear
            // main_dock first or a second control is docked.
            this.WatchAssist = new WeldalioTabControl()
            {
                Name = "WatchAssist",
                WeldalioTabItemStyle = WeldalioTabItemStyles.HeaderUnderline,
                Margin = new Thickness(24, 16, 24, 16),
            };

            LoadData();
            myCreationTab = new LineTopTabItem()
            {
                Header = Languages.GetCurrentLanguageText("我的创建", false, false),
                Content = CreateIndicatorList(UsersCards),
                Background = Brushes[BrushKeys.F1],
            };

            WatchAssist.Items.Add(myCreationTab);
            WatchAssist.SelectedItem = myCreationTab;

            WatchAssist.SetBackgroundKey(BrushKeys.F1);
            main_dock.AddChild(WatchAssist, Dock.Top);
            Content = main_dock;
        }

        // 根据脚本类型构建指标标签。
        private static string[] GetTags(string scriptType)
        {
            // Exact, case-sensitive match on the script type; any other type, including null,
            // yields an empty tag array.
            if (scriptType == "Pattern")
            {
                return new[] { "Pattern" };
            }

            if (scriptType == "Strategy")
            {
                return new[] { "Strategy" };
            }

            if (scriptType == "PineScript")
            {
                return new[] { "PineScript" };
            }

            return new string[0];
        }

        private void LoadData()
        {
            // Cards are rebuilt from scratch; a null manager leaves the list empty.
            UsersCards.Clear();
            
            // 遍历所有已注册脚本，只保留用户创建的
            var manager = Singleton<PineScriptManagerImpl>.GetInstance();
            if (manager != null)
            {
                foreach (var script in manager.GetAllScripts())
                {
                    // Every script whose Owner is not exactly "system" is shown, including a null
                    // owner. Each card is marked as a PineScript card.
                    if (script.Owner != "system")
                    {
                        UsersCards.Add(new IndexCard() 
                        { 
                            IndexId = script.ID, 
                            index_name = script.Name, 
                            indexDesc = script.Description, 
                            IsPineScript = true, 
                            Model = script.Model, 
                            Tags = GetTags(script.Type) 
                        });
                    }
                }
            }
        }

        private UIElement CreateIndicatorList(List<IndexCard> items)
        {
            // Rows from the previous build are dropped, so RefreshAllStars only touches rows in
            // the new list.
            _listItems.Clear();

            ScrollViewer scroll = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Margin = new Thickness(0, 8, 0, 0)
            };

            StackPanel panel = new StackPanel();

            // 表头
            Grid headerGrid = new Grid { Height = 32, Margin = new Thickness(0, 2, 0, 2) };
            // Column layout: a fixed 40 for the leading column, name and author sharing the
            // remaining width 6:3, and a fixed 80 for actions. The header leaves column 0 empty.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var nameH = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("指标名称", false, false),
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = Fonts.Small
            };
            TextBlockExtension.SetForegroundKey(nameH, BrushKeys.C3);
            headerGrid.Children.Add(nameH);
            Grid.SetColumn(nameH, 1);

            var authorH = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("作者", false, false),
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = Fonts.Small
            };
            TextBlockExtension.SetForegroundKey(authorH, BrushKeys.C3);
            headerGrid.Children.Add(authorH);
            Grid.SetColumn(authorH, 2);

            var opH = new TextBlock
            {
                Text = Languages.GetCurrentLanguageText("操作", false, false),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = Fonts.Small
            };
            TextBlockExtension.SetForegroundKey(opH, BrushKeys.C3);
            headerGrid.Children.Add(opH);
            Grid.SetColumn(opH, 3);

            panel.Children.Add(headerGrid);

            foreach (var item in items)
            {
                // Each row gets this control's delete callback and the install/uninstall event
                // handed to the constructor.
                var itemUI = new MyCreationListItem(
                    item,
                    parent,
                    OnDelete,      // delete action
                    setUpHappended  // install/uninstall event
                );
                _listItems.Add(itemUI);
                panel.Children.Add(itemUI);
            }

            scroll.Content = panel;
            return scroll;
        }

        private void OnDelete(IndexCard card)
        {
            bool? result = CommonPackName.MakeNotifyBox(
                Languages.GetCurrentLanguageText(
                    $"您确定要删除指标{DisplayUtils.ProcessIndexNameForDisplay(card.index_name)}吗？", false, false),
                "Common.DialogOK",
                "Common.DialogCancel").ShowDialog();

            // Only a confirmed dialog proceeds; cancel or a closed dialog (null) does nothing.
            if (result != null && result.Value)
            {
                // An installed indicator is first removed from the default page's list. The
                // uninstall event fires only when that returns Success, and the script deletion
                // below runs whatever the result.
                if (card.isSetup)
                {
                    IPineScript script = null;
                    // Only PineScript cards pass a script, which lets the helper derive the key
                    // prefix from the script's model and type.
                    if (card.IsPineScript)
                    {
                        script = PineScriptManagerImpl.GetInstance()?.GetScriptByID(card.IndexId);
                    }
                    // 复用主窗口同一删除入口，确保删除后会同步指标主表布局并刷新图表。
                    var updateResult = IndicatorUpdateHelper.UpdateIndicatorList(
                        card.IndexId,
                        card.index_name,
                        script,
                        false
                    );
                    if (updateResult == IndicatorUpdateHelper.UpdateResult.Success)
                    {
                        setUpHappended?.Invoke(new SetStruct
                        {
                            IndexID = card.IndexId,
                            IndexName = card.index_name,
                            intallType = IntallType.Uninstall
                        }, null, false);
                    }
                }

                // The deletion result decides which tip is shown. On success, a click action
                // carrying the card's display name is also reported through WeldalioBratenor.
                bool success = Singleton<PineScriptManagerImpl>.GetInstance().DeleteScript(card.IndexId);

                if (success)
                {
                    string message = Languages.GetCurrentLanguageText($"删除指标{DisplayUtils.ProcessIndexNameForDisplay(card.index_name)}成功", false, false);
                    TippBox.Show("", message, parent, PlacementMode.Center, 2);

                    WeldalioBratenor.Current.SendActionRightNow(
                        25073,
                        PageNames.QuotationPage,
                        BratenorInputDevice.NoneDevice,
                        BratenorUserInput.UserClick,
                        BratenorBurying.Burying,
                        new string[] { "indexstore", "mycreation", DisplayUtils.ProcessIndexNameForDisplay(card.index_name), "delete" }
                    );
                }
                else
                {
                    TippBox.Show("", Languages.GetCurrentLanguageText("删除指标失败", false, false), parent, PlacementMode.Center, 2);
                }
            }
        }
    }
}
