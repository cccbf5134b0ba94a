/*
 * Builds a fixed-width notification panel whose middle area is a two-tab container: a scrollable
 * message page filled from NotificationManager's grouped lists, and a settings page of per-type
 * subscription rows. The constructor assembles the title bar, tip label and bottom link bar, then
 * wires handlers so that switching tabs toggles which title and link controls show, and becoming
 * visible returns to the message tab. Incoming notifications reorder the existing group rows so
 * the matching group moves to row 0. For company users, a status icon follows NotificationClient's
 * online and offline events and opens a lazily built server menu that marks the current server.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Controls.Primitives;
using Label = System.Windows.Controls.Label;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace Module.NotificationCenter
{
    public class NotificationCenterWidget : Widget, PageIndex
    {
        /// <summary>
        /// Built on the first call to MakeServersMenu and then reused, so later clicks show the
        /// same menu items created at that time.
        /// </summary>
        ContextMenu ServerMenu;
        /// <summary>
        /// Forwards to the tab container, where index 0 is the message page and 1 the settings
        /// page, following the order the constructor adds them.
        /// </summary>
        public int SelectedIndex
        {
            get { return MiddleContainer.SelectedIndex; }
            set { MiddleContainer.SelectedIndex = value; }
        }
        /// <summary>
        /// Always reports true; assignments are ignored by the empty setter.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }
        DockPanel MainDock = new DockPanel();
        WidgetContainer MiddleContainer = new WidgetContainer(true);
        /// <summary>
        /// Starts empty and gets its text only when the SelectionChanged handler runs.
        /// </summary>
        Label TitleLab = new Label() { Content = "" };
        /// <summary>
        /// Shows the no-message text; hidden at start, and its visibility is recomputed by
        /// MakeInfosPageContent, the ClearData handler, the tab handler and NotifyIncome.
        /// </summary>
        Label TipLab = new Label()
        {
            Visibility = System.Windows.Visibility.Hidden,
            Margin = new System.Windows.Thickness(15, 0, 0, 0)
        };
        Grid PageInfosGrid = new Grid();
        Label SetLab = new Label()
        {
            Height = 20,Width = 20,
            HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Center
        };
        TextBlock LinkBlock = new TextBlock() { HorizontalAlignment= HorizontalAlignment.Right
            , Padding=new Thickness(0,4,15,0)
        };
        /// <summary>
        /// Receives one label per server from MakeServersMenu, each tagged with its ServerInfo; the
        /// shown code gives them no content.
        /// </summary>
        List<Label> PingListLabel = new List<Label>();
        /// <summary>
        /// Starts true and is flipped by the Onlined and Offlined handlers; the menu check marks
        /// and the tooltip both read it.
        /// </summary>
        bool IsOnline = true;
        public NotificationCenterWidget(ViewableModule parent_module) : base(parent_module)
        {
            TipLab.set_ui_text("NotificationCenterWidget.NoMessage");
            LinkBlock.set_ui_text("NotificationCenterWidget.Link");
            var titlePanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new System.Windows.Thickness(15, 0, 0, 20)
            };
            var icoLab =
                new Label
                {
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Width = 30,
                    Content = new WeldalioIcon("DrawingGroup.NotificationCenterWithNormal")
                    { Height = 16, Width = 16 }
                };
            var ClearAllLab = new Label()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 30, 0)
            };
            ClearAllLab.set_ui_text("NotificationCenterWidget.Clear");
            SetItem.InitControl(ClearAllLab);
            var backlab = new Label()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 30, 0),Visibility = Visibility.Hidden
            };
            backlab.set_ui_text("Common.Return");
            SetItem.InitControl(backlab);
            // Right-docked children stack inward in the order added, so backlab sits at the far
            // right with ClearAllLab to its left; Hidden (not Collapsed) keeps a hidden label's
            // space reserved.
            titlePanel.AddChild(icoLab, Dock.Left);
            titlePanel.AddChild(TitleLab, Dock.Left);
            titlePanel.AddChild(backlab, Dock.Right);
            titlePanel.AddChild(ClearAllLab, Dock.Right);
            var MessageView = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden
            };
            // The message grid is filled once here, so its rows reflect NotificationManager's
            // groups as they are at construction.
            MiddleContainer.InnerTab.Background = Brushes.Transparent;
            MakeInfosPageContent(PageInfosGrid);
            MessageView.Content = PageInfosGrid;
            // The order of these two calls fixes the tab indexes 0 and 1 that SetLab, backlab and
            // the SelectionChanged handler rely on.
            MiddleContainer.AddWidgetTextHeader(MessageView, "NotificationCenterWidget.Message",
                "消息", System.Windows.Visibility.Visible);
            MiddleContainer.AddWidgetTextHeader(MakeSetPageContent(), "Common.Setting",
                "设置", System.Windows.Visibility.Visible);
            var LinkPanel = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(15, 20, 0, 0)
            };
            LinkBlock.TextDecorations = TextDecorations.Underline;
            SetLab.Content = new WeldalioIcon("DrawingGroup.Settings");
            LinkPanel.AddChild(SetLab, Dock.Left);
            // Only company users get the server status icon; otherwise ServerMenu stays null and
            // IsOnline stays true.
            if (RuntimeMonitor.Current.IsCompanyUsers())
            {
                MakeServerIcon(LinkPanel);
            }
            LinkPanel.AddChild(LinkBlock, Dock.Right);
            // LinkPanel is docked to the bottom before MiddleContainer is added, and
            // MiddleContainer, as the last child of a DockPanel with default LastChildFill, takes
            // the remaining space between the title rows and the link bar.
            MainDock.AddChild(titlePanel, Dock.Top);
            MainDock.AddChild(TipLab, Dock.Top);
            MainDock.AddChild(LinkPanel, Dock.Bottom);
            MainDock.AddChild(MiddleContainer, Dock.Top);
            // When the flag is true the tip is hidden, when false it is shown.
            NotificationManager.ClearData += (sender, IsClearAll) =>
            {
                if (IsClearAll)
                {
                    TipLab.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    TipLab.Visibility = System.Windows.Visibility.Visible;
                }
            };

            // The settings icon and the return label only change the selected tab; all visibility
            // changes happen in the SelectionChanged handler.
            SetLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                MiddleContainer.SelectedIndex = 1;
            };
            backlab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                MiddleContainer.SelectedIndex = 0;
            };
            // On the message tab the tip follows HasMessage and the clear, settings and link
            // controls come back; on any other tab they are hidden and only the return label
            // shows.
            MiddleContainer.SelectionChanged += (sender, e) =>
            {
                if (MiddleContainer.SelectedIndex == 0)
                {
                    if (NotificationManager.Current.HasMessage())
                    {
                        TipLab.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        TipLab.Visibility = System.Windows.Visibility.Visible;
                    }
                    ClearAllLab.Visibility = System.Windows.Visibility.Visible;
                    backlab.Visibility = Visibility.Hidden;
                    SetLab.Visibility = System.Windows.Visibility.Visible;
                    LinkBlock.Visibility = System.Windows.Visibility.Visible;
                    TitleLab.set_ui_text("NotificationCenterWidget.Title");
                }
                else
                {
                    SetLab.Visibility = System.Windows.Visibility.Hidden;
                    LinkBlock.Visibility = System.Windows.Visibility.Hidden;
                    TipLab.Visibility = System.Windows.Visibility.Hidden;
                    ClearAllLab.Visibility = Visibility.Hidden;
                    backlab.Visibility = Visibility.Visible;
                    TitleLab.set_ui_text("NotificationCenterWidget.TitleSetting");
                }
            };
            LinkBlock.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                Helpers.show_feedback_window();
            };
            // Each time the widget becomes visible it goes back to the message tab, so it never
            // reopens on the settings page.
            IsVisibleChanged += (sender, e) => {
                if ((bool)e.NewValue == true)
                {
                    MiddleContainer.SelectedIndex = 0;
                }
            };
            // New notifications trigger a reorder of the group rows in NotifyIncome.
            NotificationManager.NotifyIncomeFirst += NotifyIncome;
            this.BorderThickness = new Thickness(1);
            this.SetBorderBrushKey(BrushKeys.ContainerBorder);
            MessageView.SetBackgroundKey(BrushKeys.Transparent);

            TitleLab.SetForegroundKey(BrushKeys.DataWhite);
            this.Background = Brushes.Transparent;
            this.Width = 380;
            this.Padding = new Thickness(0, 10, 0, 10);
            this.Focusable = true;
            MiddleContainer.Loaded += MiddleContainer_Loaded;
        }

        /// <summary>
        /// Runs once the container has loaded and hides its tab headers, leaving SetLab and backlab
        /// as the visible way to change tabs.
        /// </summary>
        private void MiddleContainer_Loaded(object sender, RoutedEventArgs e)
        {
            MiddleContainer.InnerTab.HideHeader();
        }

        /// <summary>
        /// Adds one auto-height row per group and places a NotificationGroup for each entry in the
        /// matching row; for example, three groups end up in rows 0, 1 and 2 in list order.
        /// </summary>
        private void MakeInfosPageContent(Grid grid)
        {
            grid.Children.Clear();
            for (int i = 0; i < NotificationManager.Current.ListDataList.Count; i++)
            {
                var row = new RowDefinition()
                {
                    Height = GridLength.Auto
                };
                grid.RowDefinitions.Add(row);
                
            }
            int j = 0;
            foreach (var data in NotificationManager.Current.ListDataList)
            {
                
                var PostItem = new NotificationGroup(data.GropuType)
                {
                    DataList = data.DataList
                };
                Grid.SetRow(PostItem, j);
                grid.Children.Add(PostItem);
                j++;
            }
            // The tip is shown only when NotificationManager reports no messages.
            if (NotificationManager.Current.HasMessage())
            {
                TipLab.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                TipLab.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Builds the settings page: a header with two right-docked labels, a one-pixel rule, six
        /// SetItem rows for fixed notification types, and a trailing empty label.
        /// </summary>
        private object MakeSetPageContent()
        {
            var SetPanel = new DockPanel();
            var subtip = new Label() { Margin = new Thickness(0,0,15,0) };
            subtip.set_ui_text("NotificationCenterWidget.Subscrip");
            var poptip = new Label() { Margin = new Thickness(0, 0, 10, 0) };
            poptip.set_ui_text("NotificationCenterWidget.Popu");
            var TipPanel = new DockPanel()
            {
                LastChildFill=false,
                Margin =new Thickness(0,5,0,5)
            };
            // poptip is added first, so it ends at the far right with subtip to its left.
            TipPanel.AddChild(poptip, Dock.Right);
            TipPanel.AddChild(subtip, Dock.Right);


            var SetRectPoi = new Rectangle()
            {
                Height = 1,
                Margin =new Thickness(0,0,0,5)
            };
            // Fill and stroke use resource references, so the rule's color follows later changes
            // to the BrushKeys.Module resource.
            SetRectPoi.SetResourceReference(
                              Shape.FillProperty,
                              BrushKeys.Module);
            SetRectPoi.SetResourceReference(
                  Shape.StrokeProperty,
                  BrushKeys.Module);
            SetPanel.AddChild(TipPanel, Dock.Top); SetPanel.AddChild(SetRectPoi, Dock.Top);
            var setDock = new DockPanel();
            // Each row gets SaveTip as a RoutedEventHandler-shaped callback, so a saved setting
            // shows the same success tip.
            setDock.AddChild(new SetItem(NotificationType.Home_New_Project, SaveTip), Dock.Top);
            setDock.AddChild(new SetItem(NotificationType.Basic_Work_Order_Assigned_1, SaveTip), Dock.Top);
            setDock.AddChild(new SetItem(NotificationType.Basic_Work_Order_Status, SaveTip), Dock.Top);
            setDock.AddChild(new SetItem(NotificationType.Basic_Link_Tips, SaveTip), Dock.Top);
            setDock.AddChild(new SetItem(NotificationType.Basic_Defect_Assigned, SaveTip), Dock.Top);
            setDock.AddChild(new SetItem(NotificationType.Analyses_Alert, SaveTip), Dock.Top);

            var SetPage = new DockPanel()
            {
                Margin =new Thickness(15,0,0,0)
            };
            SetPage.AddChild(SetPanel, Dock.Top);
            SetPage.AddChild(setDock, Dock.Top);
            // As the last child of SetPage, this empty label takes the leftover space so the rows
            // above keep their natural height.
            SetPage.AddChild(new Label(), Dock.Top);

            return SetPage;
        }
        
        /// <summary>
        /// Moves the group whose type matches the incoming data to row 0 and renumbers the others
        /// in their current order. Example: groups A, B, C in rows 0, 1, 2 and a notification for C
        /// give C 0, A 1, B 2. If no group matches, no row is added and the existing rows are just
        /// renumbered from 0.
        /// </summary>
        private void NotifyIncome(object obj, NotifyIncomeArgs e)
        {
            TipLab.Visibility = System.Windows.Visibility.Hidden;
            List<NotificationGroup> Glist = new List<NotificationGroup>();
            NotificationGroup NG = null;
            foreach (var t in PageInfosGrid.Children)
            {
                NotificationGroup NG1 = t as NotificationGroup;
                if (e.data.GropuType.Equals(NG1.GropuType))
                    NG = NG1;
                else
                    Glist.Add(NG1);
            }
            // Sorting by current row before inserting keeps the non-matching groups in their
            // previous relative order.
            Glist.Sort((a, b) => Grid.GetRow(a).CompareTo(Grid.GetRow(b)));
            if(NG != null)
            Glist.Insert(0, NG);
            int i = 0;
            foreach (var t in Glist)
            {
                Grid.SetRow(t, i);
                i++;
            }
        }
        /// <summary>
        /// Shows a success tip anchored to the right of the title label.
        /// </summary>
        private void SaveTip(object sender, RoutedEventArgs e)
        {
            var tip = new TippBox("Common.SettingSuccess",
               TitleLab) { Margin = new Thickness(15,0,0,0) };
            tip.SetPlacementTarget(System.Windows.Controls.Primitives.PlacementMode.Right);
            tip.Show();
        }

        /// <summary>
        /// Creates the menu only when ServerMenu is null: one item per server, with the ip on the
        /// left and a ping label on the right, each tagged with its ServerInfo so the click handler
        /// can match it to the current server.
        /// </summary>
        ContextMenu MakeServersMenu()
        {
            if (ServerMenu == null)
            {
                var currsver = NotificationClient.Current.GetCurrentServer();
                var infos = NotificationClient.Current.GetServerInfos();
                ServerMenu = new ContextMenu();
                foreach (var info in infos)
                {
                    Label PingLab = new Label()
                    {
                        Margin = new Thickness(10, 0, 0, 0),
                        Tag = info,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    PingListLabel.Add(PingLab);
                    DockPanel innerDoc = new DockPanel();
                    Label iplab = new Label()
                    {
                        Content = info.ip,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    // One fixed ip value is drawn with the DataMacro foreground instead of the
                    // default.
                    if (info.ip == "172.19.80.146")
                    {
                        iplab.SetForegroundKey(BrushKeys.DataMacro);
                    }
                    innerDoc.Children.Add(iplab);
                    innerDoc.Children.Add(PingLab);
                    DockPanel.SetDock(iplab, Dock.Left);
                    DockPanel.SetDock(PingLab, Dock.Right);
                    WeldalioMenuItem item = new WeldalioMenuItem()
                    {
                        Header = innerDoc,
                        Tag = info
                    };
                    ServerMenu.Items.Add(item);
                    // Clicking an item asks NotificationClient to switch to that item's server.
                    item.Click += async (sender, e) =>
                    {
                        NotificationClient.Current.SwitchServer(info);
                    };
                }
            }
            return ServerMenu;
        }
        /// <summary>
        /// Adds a status icon to the given panel; its image and IsOnline follow the client's
        /// events, its tooltip is rebuilt on each hover, and a click opens the server menu above
        /// it.
        /// </summary>
        private void MakeServerIcon(DockPanel doc)
        {
            Label show_image = new Label()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Height = 22,
                Width =22,
                Padding = new Thickness(3, 5, 3, 0),
                Margin = new Thickness(2, 0, 2, 0)
            };
            
            // Both icons are created once and reused on every state change.
            var status_connect_normal = new WeldalioIcon("DrawingGroup.Connected");
            var status_disconnect_normal = new WeldalioIconConst("DrawingGroup.Disconnected");
            NotificationClient.Current.Onlined += async (sender, e) => {
                show_image.Content = status_connect_normal;
                IsOnline = true;
            };
            NotificationClient.Current.Offlined += async (sender, e) =>
            {
                show_image.Content = status_disconnect_normal;
                IsOnline = false;
                show_image.ToolTip = "服务已断开";
            };
            // The icon starts in the connected state, matching the initial value of IsOnline.
            show_image.Content = status_connect_normal;
            // Rebuilding the tooltip on each hover replaces the fixed text the Offlined handler
            // sets.
            show_image.MouseEnter += async (sender, e) =>
            {
                show_image.ToolTip =  GetServerInformation();
            };
            show_image.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                // With no servers configured the click does nothing and no menu is built.
                if (NotificationClient.Current.GetServerInfos().Count == 0) return;
                var currsver = NotificationClient.Current.GetCurrentServer();
                ServerMenu = MakeServersMenu();
                ServerMenu.PlacementTarget = show_image;
                ServerMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                ServerMenu.IsOpen = true;
                // Only the item whose ip equals the current server's ip is checked, and only while
                // online; for example, with the current server online its item is checked and the
                // others cleared, and after going offline all are cleared.
                foreach (var t in ServerMenu.Items)
                {
                    // Items without a tag are skipped, so only entries carrying a ServerInfo are
                    // checked or cleared.
                    if (t is MenuItem && (t as MenuItem).Tag != null)
                    {
                        var t1 = (ServerInfo)(t as MenuItem).Tag;
                        if (currsver.ip != null && currsver.ip.Equals(t1.ip) && IsOnline)
                            (t as MenuItem).IsChecked = true;
                        else
                            (t as MenuItem).IsChecked = false;
                    }
                }
            };
            doc.AddChild(show_image, Dock.Left);
        }
        /// <summary>
        /// Returns either a plain string or a panel: a fixed text when no servers exist, a
        /// disconnected text when the current ip is null, empty or the client is offline, and
        /// otherwise a heading above the current ip followed by a fixed suffix.
        /// </summary>
        object GetServerInformation()
        {
            var infos = NotificationClient.Current.GetServerInfos();
            if (infos.Count == 0)
            {
                return "无站点信息";
            }
            var currsver = NotificationClient.Current.GetCurrentServer();
            if (currsver.ip == null ||
                currsver.ip == "" || !IsOnline)
            {
                return "服务已断开";
            }
            DockPanel doc = new DockPanel();
            Label Tip = new Label()
            {
                Content = "连接信息"
            };
            Label infolab = new Label();
            DockPanel.SetDock(Tip, Dock.Top);
            DockPanel.SetDock(infolab, Dock.Top);
            doc.Children.Add(Tip);
            doc.Children.Add(infolab);
            string re1 = currsver.ip + "：已连接";
            infolab.Content = re1;
            return doc;
        }
        /// <summary>
        /// The default layout shows the dock panel the constructor built.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout() { Content = MainDock };
        }
        /// <summary>
        /// The market and data-feed overrides are empty; this widget's content changes only through
        /// the NotificationManager and NotificationClient events subscribed above.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
