/*
 * Shows a panel that lists saved versions of the user's favourite stocks or custom blocks and
 * restores the version the user picks. Switching tabs or changing the language calls
 * ResetListboxItemsAsync. That method fetches the versions for the current tab through UserCenter,
 * sorts them newest first and adds one radio row per version through AddListBoxItem. Checking a
 * row stores it in _selectVersionItem, and GetBackButton_Click sends that item to the revert call
 * for the current tab. The version list and the tip area share one grid cell, and so do the two
 * button bars, so ShowTipPanel and the try-again handler switch between them by toggling
 * visibility.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using static Weldalio.UI.Theme;
using Weldalio.Core.Protocols;
using StockProtocol=Weldalio.Sdk.NewProtocol;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Implements IWeekEventLanguage so that a language change reloads the list through
    /// LanguageChangedEvent.
    /// </summary>
    public class BlockStockRestore:WeakEventUserControl, IWeekEventLanguage
    {
        /// <summary>
        /// Holds the theme and text keys for one tip state; an empty TextKey makes ShowTipPanel
        /// clear the body text instead of looking it up.
        /// </summary>
        class TipInfo
        {
            public string IconKey;
            public string ForegroundKey;
            public string TitleTextKey;
            public string TextKey;
        }

        /// <summary>
        /// Each tab's Tag holds one of these values, so the selected tab converts straight into the
        /// current mode.
        /// </summary>
        enum TabSelectType
        {
            SelfStock = 0,
            CustomBlock
        }
        /// <summary>
        /// Each value has an entry in DicTipTypeToInfo, and every ShowTipPanel caller indexes that
        /// dictionary directly.
        /// </summary>
        enum TipType
        {
            GetFailed = 0,
            NoneVersion,
            NoCustomBlockVersion,
            RevertSuccess,
            RevertFailed,
        }

        /// <summary>
        /// One version row, filled from either service's list; VersionID stays 0 in the empty
        /// instance that is used before any row is checked.
        /// </summary>
        class RestoreBoxItem
        {
            public String TimeStamp;
            public long VersionID;
            /// <summary>
            /// 自选股数量
            /// </summary>
            public int Count;
            public DateTime DeadTime;
        }



        /// <summary>
        /// Set by the tab handler and read again after each await, so it decides which service is
        /// called and whether a finished fetch is still used.
        /// </summary>
        private TabSelectType _tabSelectType = TabSelectType.SelfStock;
        /// <summary>
        /// GetFailed and RevertFailed share the fail icon, red brush and texts; the success entries
        /// give only a title, because the caller writes the body text itself.
        /// </summary>
        Dictionary<TipType, TipInfo> DicTipTypeToInfo = new Dictionary<TipType, TipInfo>
        {
            { TipType.GetFailed,new TipInfo { IconKey ="Common.Fail", ForegroundKey =BrushKeys.Red6, TitleTextKey ="BlockRestore.GetFailed", TextKey ="BlockRestore.CheckInternet" }  },
            { TipType.NoneVersion,new TipInfo { IconKey ="Common.Info", ForegroundKey =BrushKeys.Blue6, TitleTextKey ="BlockRestore.NoVersion", TextKey ="" }  },
            { TipType.NoCustomBlockVersion,new TipInfo { IconKey ="Common.Info", ForegroundKey =BrushKeys.Blue6, TitleTextKey ="BlockRestore.NoCustomBlockVersion", TextKey ="" }  },
            { TipType.RevertSuccess,new TipInfo { IconKey ="Common.Success", ForegroundKey =BrushKeys.Green6, TitleTextKey ="BlockRestore.GetSuccess", TextKey ="" }  },
            { TipType.RevertFailed,new TipInfo { IconKey ="Common.Fail", ForegroundKey =BrushKeys.Red6, TitleTextKey ="BlockRestore.GetFailed", TextKey ="BlockRestore.CheckInternet" }  }
        };
        /// <summary>
        /// Starts as an empty item with VersionID 0 and is reset the same way on each reload, so
        /// restoring does nothing until a row is checked.
        /// </summary>
        private RestoreBoxItem _selectVersionItem = new RestoreBoxItem();
        #region UI元素
        /// <summary>
        /// Holds the tip icon, which ShowTipPanel replaces on each call.
        /// </summary>
        private Border _brIcon=new Border();
        private StackPanel _stackPanelList = new StackPanel();
        private ScrollViewer _scrollViewrPanelList = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        };
        private StackPanel _tipPanel = new StackPanel
        { 
            Margin=new Thickness(40,0,0,0),
            VerticalAlignment= System.Windows.VerticalAlignment.Center
        };
        /// <summary>
        /// Button bar for choosing a version; it shares a grid cell with _panelFinish, so only one
        /// of the two is visible at a time.
        /// </summary>
        private DockPanel _panelGetBack = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(0, 12, 12, 0)
        };
        /// <summary>
        /// Button bar shown with a result or error tip; with LastChildFill off, the right-docked
        /// buttons keep their set widths.
        /// </summary>
        private DockPanel _panelFinish = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(0, 12, 12, 0)
        };
        private TextBlock _tbText = new TextBlock { FontSize = Theme.Fonts.Smaller, Margin = new Thickness(24, 3, 0, 0) ,LineHeight=4};
        private TextBlock _tbTitle = new TextBlock { FontSize = Theme.Fonts.Normal, Margin = new Thickness(8, 0, 0, 0) };
        /// <summary>
        /// Visible only after a successful restore; it takes the user back to the list that is
        /// already loaded.
        /// </summary>
        private WeldalioSecondaryButton _tryButton = new WeldalioSecondaryButton
        {
            ContentKey = "BlockRestore.TryOther",
            Width = 110,
            Height=24,
            Margin=new Thickness(8,0,0,0)
        };
        /// <summary>
        /// Disabled on each reload and enabled again only when a non-empty list arrives.
        /// </summary>
        private WeldalioPrimaryButton _getBackButton = new WeldalioPrimaryButton 
        {
            ContentKey ="BlockRestore.GetBack",
            Margin=new Thickness(0,0,8,0),
            Width=80,
            Height=24
        };
        private WeldalioTabControl _tabControlLine = new WeldalioTabControl() 
        {
            WeldalioTabItemStyle= WeldalioTabItemStyles.Left,
            Margin=new Thickness(12,12,12,0)
        };
        /// <summary>
        /// Shown only on the custom block tab.
        /// </summary>
        private WeldalioIcon _iconToolTip;
        #endregion
        public BlockStockRestore()
        {
            InitUI();
        }

        /// <summary>
        /// Stacks the tab strip, a fixed 286 by 178 bordered box and the button grid from top to
        /// bottom; the tip panel and the scroll list go into the same grid cell.
        /// </summary>
        private void InitUI()
        {
            #region 更新列表
            var tabItemSelf = new LineTopTabItem { Tag = TabSelectType.SelfStock, header_text = "Common.MyFavourite" };
            _tabControlLine.Items.Add(tabItemSelf);
            var tabItemBlock = new LineTopTabItem 
            { 
                header_text = "BlockRestore.CustomBlock" ,
                Tag=TabSelectType.CustomBlock
            };
            _tabControlLine.Items.Add(tabItemBlock);
            // The list loads only from this handler and from LanguageChangedEvent; the constructor
            // fetches nothing.
            _tabControlLine.SelectionChanged += TabControlLine_SelectionChanged;

            _iconToolTip = new WeldalioIcon("Drawline.Tool.Tip") { SizePattern = IconSizePattern.Size14 };
            _iconToolTip.set_text_tooltip("BlockRestore.ToolTip");
            _tabControlLine.RightSettingContent = _iconToolTip;
            #endregion
            var dockPanel = new StackPanel();
            dockPanel.Children.Add(_tabControlLine);
            
            var boorderTip = new Border 
            { 
                BorderThickness = new Thickness(1), 
                Width = 286,
                Height=178,
                Margin=new Thickness(1,11,1,0)
            };
            boorderTip.SetBorderBrushKey(BrushKeys.L2);
            boorderTip.SetBackgroundKey(BrushKeys.F1);

            var gridPanelBox = new Grid();
            InitTipPanel();
            boorderTip.Child = gridPanelBox;
            gridPanelBox.Children.Add(_tipPanel);
            _scrollViewrPanelList.Content = _stackPanelList;
            gridPanelBox.Children.Add(_scrollViewrPanelList);
            dockPanel.Children.Add(boorderTip);
            dockPanel.Children.Add(InitButtonGrid());
            // Starts in list mode: the finish bar and the tip are hidden, and the list and the
            // get-back bar are shown.
            _panelFinish.Visibility = Visibility.Collapsed;
            _tipPanel.Visibility = Visibility.Collapsed;
            this.Child = dockPanel;
        }
        /// <summary>
        /// Takes the mode from the selected tab's Tag and then reloads; if the selected item is not
        /// a LineTopTabItem, the previous mode is kept.
        /// </summary>
        private void TabControlLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_tabControlLine.SelectedItem is LineTopTabItem item)
            {
                _tabSelectType = (TabSelectType)item.Tag;
            }
            ResetListboxItemsAsync();
        }

        /// <summary>
        /// Builds a title row of the icon border followed by the title, with the body text below
        /// it; ShowTipPanel later fills all three.
        /// </summary>
        private void InitTipPanel()
        {
            
            var stackPanelIcon = new DockPanel();
            _tbTitle.SetForegroundKey(BrushKeys.C1);
            _tbTitle.set_ui_text("BlockRestore.Success");
            stackPanelIcon.Children.Add(_brIcon);
            stackPanelIcon.Children.Add(_tbTitle);

            _tipPanel.Children.Add(stackPanelIcon);
            _tipPanel.Children.Add(_tbText);
            _tbText.SetForegroundKey(BrushKeys.C2);
        }

        /// <summary>
        /// Switches to result mode: sets the icon, brush and title from the TipInfo, clears or
        /// fills the body text, shows the tip and finish bar, and hides the list and get-back bar.
        /// Callers set the visibility of _tryButton afterwards.
        /// </summary>
        private void ShowTipPanel(TipInfo tipInfo)
        {
            var weldalioIcon = new WeldalioIcon(tipInfo.IconKey) { SizePattern = IconSizePattern.Size14 };
            weldalioIcon.SetForegroundKey(tipInfo.ForegroundKey);
            _brIcon.Child = weldalioIcon;
            _tbTitle.set_ui_text(tipInfo.TitleTextKey);
            if (string.IsNullOrEmpty(tipInfo.TextKey))
            {
                _tbText.Text = "";
            }
            else
            {
                _tbText.set_ui_text(tipInfo.TextKey);
            }
            _panelFinish.Visibility = Visibility.Visible;
            _tipPanel.Visibility = Visibility.Visible;
            _scrollViewrPanelList.Visibility = Visibility.Collapsed;
            _panelGetBack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Both bars go into the same cell of one grid. With Dock.Right the first child added takes
        /// the right edge, so Cancel sits to the right of Get back and Try other sits to the right
        /// of Finish.
        /// </summary>
        private Grid InitButtonGrid()
        {
            var grid = new Grid();

            #region 回退版本
            _getBackButton.Click += GetBackButton_Click;
            var cancelButton = new WeldalioSecondaryButton
            {
                ContentKey = "NoticeItem.Cancel",
                Width = 80,
                Height = 24
            };
            cancelButton.Click += CancelButton_Click;
            _panelGetBack.Children.Add(cancelButton);
            _panelGetBack.Children.Add(_getBackButton);
            DockPanel.SetDock(_getBackButton, Dock.Right);
            DockPanel.SetDock(cancelButton, Dock.Right);
            grid.Children.Add(_panelGetBack);
            #endregion


            #region 完成
            var finishbutton = new WeldalioPrimaryButton
            { 
                ContentKey = "NoticeItem.Finish",
                Width = 80, 
                Height = 24
            };
            finishbutton.Click += FinishButton_Click;
            _tryButton.Click += _tryButton_Click;
            _panelFinish.Children.Add(_tryButton);
            _panelFinish.Children.Add(finishbutton);
            DockPanel.SetDock(finishbutton, Dock.Right);
            DockPanel.SetDock(_tryButton, Dock.Right);
            grid.Children.Add(_panelFinish);
            #endregion
            return grid;
        }

        /// <summary>
        /// Returns from result mode to the list without fetching again, so the user can choose
        /// another version from the rows already shown.
        /// </summary>
        private void _tryButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28884, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "自选板块", "板块管理", "板块还原", GetBratenorTypeName(), "试试其他版本");
            _panelFinish.Visibility = Visibility.Collapsed;
            _tipPanel.Visibility = Visibility.Collapsed;
            _scrollViewrPanelList.Visibility = Visibility.Visible;
            _panelGetBack.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reports the click and then hides the hosting window, if one is found.
        /// </summary>
        private void FinishButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28883, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "自选板块", "板块管理", "板块还原", GetBratenorTypeName(), "完成");
            var window = WeldalioWindow.GetParentWindow(this);
            window?.Hide();
        }

        /// <summary>
        /// Reports the click, then reverts to the checked version through the service for the
        /// current tab. The favourite-stock call takes the version ID as a string, the timestamp
        /// and the site cookie; the custom block call takes only the ID.
        /// </summary>
        private async void GetBackButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28881, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "自选板块", "板块管理", "板块还原", GetBratenorTypeName(), "确定取回");
            // VersionID is 0 while no row is checked, so in that case the click does nothing
            // beyond the report.
            if (_selectVersionItem.VersionID > 0)
            {
                string cookie = CookieManager.GetOfficialSiteCookie();
                if (_tabSelectType == TabSelectType.SelfStock)
                {
                    var success = await UserCenter.RevertSelfStockVersion(_selectVersionItem.VersionID.ToString(), _selectVersionItem.TimeStamp, cookie);
                    if (success)
                    {
                        ShowTipPanel(DicTipTypeToInfo[TipType.RevertSuccess]);
                        // Replaces the empty body from the success TipInfo with the restored month
                        // and day and the count, for example a row with Count 12 produces a
                        // message that ends with 12.
                        _tbText.Text = Languages.GetCurrentLanguageText($"已还原至{_selectVersionItem.DeadTime.ToString("MM月dd日")}的自选股版本。\r\n自选股数量：{_selectVersionItem.Count}只");
                        _tryButton.Visibility = Visibility.Visible;
                        
                        // After a successful favourite-stock revert, syncs favourite stocks at
                        // once with the dialog hidden; the custom block branch has no such step.
                        await StockProtocol.SelfStock.SyncNow(Sdk.SelfStockOptions.HideDialog);
                    }
                    else
                    {
                        ShowTipPanel(DicTipTypeToInfo[TipType.RevertFailed]);
                        _tryButton.Visibility = Visibility.Collapsed;
                    }
                }   
                else
                {
                    var success = await StockProtocol.BlockStock.RevertCustomBlockVersion(_selectVersionItem.VersionID);
                    if (success)
                    {
                        ShowTipPanel(DicTipTypeToInfo[TipType.RevertSuccess]);
                        _tbText.Text = Languages.GetCurrentLanguageText($"已还原至{_selectVersionItem.DeadTime.ToString("MM月dd日")}的自定义板块版本。\r\n板块数量：{_selectVersionItem.Count}个");
                        _tryButton.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ShowTipPanel(DicTipTypeToInfo[TipType.RevertFailed]);
                        _tryButton.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the click and then hides the hosting window, if one is found.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(28882, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "自选板块", "板块管理", "板块还原", GetBratenorTypeName(), "取消");
            var window = WeldalioWindow.GetParentWindow(this);
            window?.Hide();
        }

        /// <summary>
        /// Label sent with each click report: the custom block tab gives one label, and any other
        /// mode gives the favourite-stock label.
        /// </summary>
        string GetBratenorTypeName()
        {
            return _tabSelectType == TabSelectType.CustomBlock ? "自选板块" : "自选股";
        }
        

        /// <summary>
        /// Resets to list mode with no selection and a disabled get-back button, then fetches the
        /// current tab's versions. A failed call or a null list shows GetFailed, and an empty list
        /// shows that tab's no-version tip. Otherwise it adds rows newest first and enables the
        /// button.
        /// </summary>
        private async Task ResetListboxItemsAsync()
        {
            _stackPanelList.Children.Clear();
            _selectVersionItem = new RestoreBoxItem();
            _panelFinish.Visibility = Visibility.Collapsed;
            _tipPanel.Visibility = Visibility.Collapsed;
            _scrollViewrPanelList.Visibility = Visibility.Visible;
            _panelGetBack.Visibility = Visibility.Visible;
            _tryButton.Visibility = Visibility.Collapsed;
            _getBackButton.IsEnabled = false;
            string cookie = CookieManager.GetOfficialSiteCookie();
            bool getDataSuccess = false;
            List<RestoreBoxItem> listItems = null;
            if (_tabSelectType == TabSelectType.SelfStock)
            {
                _iconToolTip.Visibility = Visibility.Collapsed;
                // Returns a success flag and a list that may be null; both are checked further
                // down.
                var (success, selfStockVersionList) = await UserCenter.GetSelfStockVersionList(cookie);
                getDataSuccess = success;
                if (selfStockVersionList != null)
                {
                    listItems = selfStockVersionList.Select(item =>
                    {
                        // Integer division by 1000 drops the last three digits before the
                        // Unix-time helper converts the value, for example 5000 becomes 5.
                        var dt = WeldalioHelper.UnixTimeStampToDateTime(item.DeadlineTimestamp / 1000);
                        return new RestoreBoxItem
                        {
                            TimeStamp = item.Timestamp.ToString(),
                            VersionID = item.Version,
                            DeadTime = dt,
                            Count = item.Num,
                        };
                    }).ToList();
                }
                // The mode can change during the await; if the user has switched to the other tab,
                // this result is dropped so that it does not overwrite that tab's view.
                if (_tabSelectType == TabSelectType.CustomBlock)
                {
                    return;
                }
            }
            else//获取自定义板块的列表
            {
                _iconToolTip.Visibility = Visibility.Visible;
                // Besides the cookie, the custom block list call needs the current token's user
                // ID, session ID, expiry and signature.
                var authSession = NewProtocol.CurrentToken.Info;
                var (success, customVersionList) = await UserCenter.GetCustomBlockVersionList(authSession.UserID, authSession.SessionID, authSession.Expires, authSession.ThirdSign, cookie);
                getDataSuccess = success;
                if (customVersionList != null)
                {
                    listItems = customVersionList.Select(item =>
                    {
                        return new RestoreBoxItem
                        {
                            TimeStamp = item.TimeStamp,
                            VersionID = item.VersionID,
                            DeadTime = item.DeadTime,
                            Count = (int)item.Count,
                        };
                    }).ToList();
                }
                // The same stale-result check as in the favourite-stock branch, for a switch in
                // the other direction.
                if (_tabSelectType == TabSelectType.SelfStock)
                {
                    return;
                }
            }
            if (!getDataSuccess || listItems == null)
            {
                ShowTipPanel(DicTipTypeToInfo[TipType.GetFailed]);
                _tryButton.Visibility = Visibility.Collapsed;
                return ;
            }
            if (listItems.Count == 0)
            {
                if (_tabSelectType == TabSelectType.SelfStock)
                {
                    ShowTipPanel(DicTipTypeToInfo[TipType.NoneVersion]);
                }
                else
                {
                    ShowTipPanel(DicTipTypeToInfo[TipType.NoCustomBlockVersion]);
                }
                _tryButton.Visibility = Visibility.Collapsed;
                return;
            }
            _getBackButton.IsEnabled = true;
            // Cleared again just before filling, so that rows added by another reload that
            // finished during the await are not kept next to these rows.
            _stackPanelList.Children.Clear();
            //根据版本改变时间排序
            listItems.Sort(delegate (RestoreBoxItem x, RestoreBoxItem y)
            {
                // The negated comparison puts the newest DeadTime first, for example versions from
                // the 3rd and the 5th of a month list the 5th first.
                return -x.DeadTime.CompareTo(y.DeadTime);
            });
            //插入数据到界面
            foreach (var item in listItems)
            {
                AddListBoxItem(item);
            }
        }

        /// <summary>
        /// Adds one row with two fixed columns of 152 and 130 pixels (282 in total) inside the
        /// 286-pixel box: a radio button with its version label, and a count label.
        /// </summary>
        private void AddListBoxItem(RestoreBoxItem item)
        {
            var gridInstance = new Grid
            {
                Margin = new Thickness(7, 7, 0, 0),
                Tag = item
            };
            gridInstance.AddColumn(new GridLength(152, GridUnitType.Pixel));
            gridInstance.AddColumn(new GridLength(130, GridUnitType.Pixel));


            #region 第0列放radiobutton
            var dockpanel = new DockPanel { LastChildFill = false };
            // All rows share the group RestoreBlock, so checking one row unchecks the others; Tag
            // keeps the item for RadioButtonLeft_Checked.
            var radioButtonLeft = new RadioButton
            {
                GroupName = "RestoreBlock",
                Tag = item
            };
            // The handler is attached before IsChecked may be set below, so an auto-checked row
            // also becomes _selectVersionItem.
            radioButtonLeft.Checked += RadioButtonLeft_Checked;
            var tbLeft = new TextBlock
            {
                Margin = new Thickness(4, 0, 0, 0)
            };
            tbLeft.FontSize = Theme.Fonts.Smaller;
            // A version whose date matches the server date gets the latest-version label and is
            // checked in advance; other versions show their month and day.
            if (item.DeadTime.Date == DataCenter.Current.ServerTimeV2.Date)
            {
                tbLeft.set_ui_text("BlockRestore.LastVersion");
                radioButtonLeft.IsChecked = true;
            }
            else
            {
                tbLeft.Text = Languages.GetCurrentLanguageText(item.DeadTime.ToString("MM月dd日") + "的版本");
            }
            // Clicking anywhere on the row checks its radio button.
            gridInstance.MouseLeftButtonDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                radioButtonLeft.IsChecked = true;
            };

            dockpanel.Children.Add(radioButtonLeft);
            dockpanel.Children.Add(tbLeft);
            gridInstance.Children.Add(dockpanel);
            Grid.SetColumn(dockpanel, 0);
            #endregion

            #region 第一列 股票数量
            var tbRight = new TextBlock
            {
                FontSize = Theme.Fonts.Smaller
            };
            // Picks the block or favourite-stock wording for the count from the current mode.
            string typeStr= _tabSelectType == TabSelectType.CustomBlock ? "板块" : "自选股";
            tbRight.Text = Languages.GetCurrentLanguageText($"{typeStr}数量：{item.Count}个");
            #endregion
            _stackPanelList.Children.Add(gridInstance);
            gridInstance.Children.Add(tbRight);
            Grid.SetColumn(tbRight, 1);
        }

        /// <summary>
        /// The Tag set in AddListBoxItem holds this row's RestoreBoxItem.
        /// </summary>
        private void RadioButtonLeft_Checked(object sender, RoutedEventArgs e)
        {
            var item = (sender as RadioButton).Tag as RestoreBoxItem;
            _selectVersionItem = item;
        }

        #region 语言切换
        /// <summary>
        /// Reloads so that the row labels and tips are rebuilt in the new language; it always
        /// returns true.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            ResetListboxItemsAsync();
            return true;
        }
        #endregion

    }
}
