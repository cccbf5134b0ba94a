/*
 * Builds a fixed-width notification panel around a two-page tab container whose headers are
 * hidden: page 0 lists notification groups from NotificationManager in a grid, and page 1 holds
 * per-type subscription settings. A settings icon, a return label and the tab selection handler
 * switch pages and swap which header and footer controls are visible, and becoming visible resets
 * the panel to page 0. Incoming notifications reorder the existing grid rows so the matching group
 * comes first. Clearing all messages asks for confirmation in a modal dialog before rebuilding the
 * grid. When RuntimeMonitor reports IsCompanyUsers, a connection icon tracks NotificationClient
 * online state and opens a server-switching menu that is built once and cached.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI.Controls;

namespace Module.NotificationCenter
{
    /// <summary>
    /// Page state lives only in MiddleContainer's selected index; every page switch goes through
    /// that index, so the SelectionChanged handler can keep the header and footer controls in step.
    /// </summary>
    public class NotificationCenterWidget: Widget, PageIndex
    {
        private DockPanel MainDock = new DockPanel();
        /// <summary>
        /// Holds the messages page at index 0 and the settings page at index 1, in the order the
        /// constructor adds them; the handlers rely on those two indices.
        /// </summary>
        private WidgetContainer MiddleContainer = new WidgetContainer(true);
        private Label TitleLab = new Label() { Content = "" };
        /// <summary>
        /// Empty-list hint that several handlers toggle independently, so its visibility reflects
        /// whichever of them ran last.
        /// </summary>
        private Label TipLab = new Label() { Visibility = Visibility.Collapsed, Margin = new Thickness(15, 0, 0, 0) };
        
        /// <summary>
        /// Gets one auto-height row per notification group; row numbers, not child order, decide
        /// the display order, which NotifyIncome relies on when it reorders.
        /// </summary>
        private Grid PageInfosGrid = new Grid();

        private Label SetLab = new Label() { Height = 20, Width = 20, HorizontalAlignment = HorizontalAlignment.Left };
        private TextBlock LinkBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(0, 4, 15, 0) };

        /// <summary>
        /// Built lazily on the first click of the server icon and reused afterward, so servers that
        /// NotificationClient reports later are not added to it.
        /// </summary>
        private ContextMenu ServerMenu;
        /// <summary>
        /// Receives one label per server while the menu is built; the code shown here never fills
        /// them.
        /// </summary>
        private List<Label> PingListLabel = new List<Label>();

        /// <summary>
        /// Starts true and changes only through the Onlined and Offlined subscriptions made in
        /// MakeServerIcon; the tooltip text and the menu check marks both read it.
        /// </summary>
        private bool IsOnline = true;

        public NotificationCenterWidget(ViewableModule parent_module) : base(parent_module)
        {
            
            TipLab.set_ui_text("NotificationCenterWidget.NoMessage");

            LinkBlock.set_ui_text("NotificationCenterWidget.Link");

            DockPanel PageIcon = new DockPanel() { LastChildFill = false, Margin = new Thickness(15, 0, 0, 20) };
            Label TitleIcon = new Label() { VerticalContentAlignment = VerticalAlignment.Center, Width = 30, Content = new WeldalioIcon("DrawingGroup.NotificationCenterWithNormal") { Height = 16, Width = 16 } };
            Label ClearAllLab = new Label() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 0) };
            ClearAllLab.set_ui_text("NotificationCenterWidget.Clear");
            SetItem.InitControl(ClearAllLab);
            // Starts collapsed because page 0 is shown first; the selection handler makes it
            // visible only on the settings page.
            Label backlab = new Label() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 30, 0), Visibility=Visibility.Collapsed };
            backlab.set_ui_text("Common.Return");
            SetItem.InitControl(backlab);
            DockPanel Clear = new DockPanel();
            Clear.LastChildFill = false;
            // Left-docked items line up left to right, while right-docked items stack inward from
            // the right edge in add order, so backlab sits outermost and ClearAllLab just inside
            // it.
            PageIcon.AddChild(TitleIcon, Dock.Left);
            PageIcon.AddChild(TitleLab, Dock.Left);
            PageIcon.AddChild(backlab, Dock.Right);
            PageIcon.AddChild(ClearAllLab, Dock.Right);

            ScrollViewer PageInfosScrolllView = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, HorizontalScrollBarVisibility=ScrollBarVisibility.Hidden };
            MiddleContainer.InnerTab.Background = Brushes.Transparent;
            // The grid is filled here from the current NotificationManager data and is rebuilt
            // later only after a confirmed clear-all.
            MakeInfosPageContent(PageInfosGrid);
            PageInfosScrolllView.Content = PageInfosGrid;

            MiddleContainer.InnerTab.BorderThickness = new Thickness(0);
            // Adding the messages page first makes it index 0 and the settings page index 1,
            // matching the indices that SetLab, backlab and the visibility handler set.
            MiddleContainer.AddWidgetTextHeader(PageInfosScrolllView, "NotificationCenterWidget.Message", "消息");
            MiddleContainer.AddWidgetTextHeader(MakeSetPageContent(), "Common.Setting", "设置");
            // With the headers hidden, pages change only through SetLab, backlab or code that sets
            // SelectedIndex.
            MiddleContainer.InnerTab.HideHeader();

            DockPanel Bottom = new DockPanel() { LastChildFill = false, Margin = new Thickness(15, 20, 0, 0) };
            LinkBlock.TextDecorations = TextDecorations.Underline;
            SetLab.Content = new WeldalioIcon("DrawingGroup.Settings");
            Bottom.AddChild(SetLab, Dock.Left);
            // Without this branch no connection icon exists and IsOnline stays true.
            if (Weldalio.Common.RuntimeMonitor.Current.IsCompanyUsers())
            {
                MakeServerIcon(Bottom);
            }
            Bottom.AddChild(LinkBlock, Dock.Right);

            // DockPanel lays out children in add order: the top bar and tip take space first, the
            // bottom bar is docked before the container, and MiddleContainer, added last, fills
            // whatever remains.
            MainDock.AddChild(PageIcon, Dock.Top);
            MainDock.AddChild(TipLab, Dock.Top);
            MainDock.AddChild(Bottom, Dock.Bottom);
            MainDock.AddChild(MiddleContainer, Dock.Top);

            NotificationManager.ClearData += NotificationManager_ClearData;
            ClearAllLab.PreviewMouseLeftButtonDown += ClearAllLab_PreviewMouseLeftButtonDown;
            SetLab.PreviewMouseLeftButtonDown += SetLab_PreviewMouseLeftButtonDown;
            backlab.PreviewMouseLeftButtonDown += Backlab_PreviewMouseLeftButtonDown;
            // Index 0 shows the title, clear-all label, settings icon and feedback link and
            // recomputes the empty tip from HasMessage; any other index hides those and shows only
            // the return label with the settings title.
            MiddleContainer.SelectionChanged += (sender, e) =>
            {
                if (MiddleContainer.SelectedIndex == 0)
                {
                    if (NotificationManager.Current.HasMessage())
                    {
                        TipLab.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        TipLab.Visibility = Visibility.Visible;
                    }
                    
                    ClearAllLab.Visibility = Visibility.Visible;
                    backlab.Visibility=Visibility.Collapsed;
                    SetLab.Visibility = Visibility.Visible;
                    LinkBlock.Visibility = Visibility.Visible;
                    TitleLab.set_ui_text("NotificationCenterWidget.Title");

                }
                else
                {
                    SetLab.Visibility = Visibility.Collapsed;
                    LinkBlock.Visibility = Visibility.Collapsed;
                    TipLab.Visibility = Visibility.Collapsed;
                    ClearAllLab.Visibility = Visibility.Collapsed;
                    backlab.Visibility = Visibility.Visible;
                    TitleLab.set_ui_text("NotificationCenterWidget.TitleSetting");
                }
            };
            LinkBlock.PreviewMouseLeftButtonDown += LinkBlock_PreviewMouseLeftButtonDown;
            
            // Whenever the widget turns visible it goes back to the messages page, so opening the
            // panel never starts on the settings page.
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    MiddleContainer.SelectedIndex = 0;
                }
            };

            // NotifyIncome only reorders group controls already present in the grid; it adds none.
            NotificationManager.NotifyIncomeFirst += NotifyIncome;


            Background = Brushes.Transparent;
            BorderThickness = new Thickness(1);
            this.SetBorderBrushKey("Brush.ContainerBorder");

            Width = 380;

            PageInfosScrolllView.SetBackgroundKey("Brush.Transparent");

            TitleLab.SetForegroundKey("Brush.TextHighlight");
            Padding = new Thickness(0, 10, 0, 10);
            Focusable = true;
        }

        /// <summary>
        /// The recommendation page's browser, which the title bar reloads when it shows the hidden
        /// message center again; this version of the center has no recommendation tab, so it holds
        /// the browser that a host hands it.
        /// </summary>
        public Weldalio.Sdk.WebIntegration.CefWinformBrowser RecommendCefWinform { get; set; }

        /// <summary>
        /// Passes straight through to MiddleContainer, so setting it from outside runs the same
        /// selection handler as the in-panel controls; 0 is messages, 1 is settings.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return MiddleContainer.SelectedIndex;
            }
            set
            {
                MiddleContainer.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Hooks the tunneling preview event, so the feedback window opens on mouse press before
        /// child elements can handle the event.
        /// </summary>
        private void LinkBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Helpers.ShowFeedbackWindow();
        }


        private void Backlab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MiddleContainer.SelectedIndex = 0;
        }

        /// <summary>
        /// Only sets the tip from the event flag, collapsing it when the flag is true and showing
        /// it when false; the grid contents are not touched here.
        /// </summary>
        private void NotificationManager_ClearData(object sender, bool IsClearAll)
        {
            if (IsClearAll)
            {
                TipLab.Visibility = Visibility.Collapsed;
            }
            else
            {
                TipLab.Visibility = Visibility.Visible;
            }
           
        }

        /// <summary>
        /// Selecting index 1 lets the SelectionChanged handler hide the footer and show the return
        /// label.
        /// </summary>
        private void SetLab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MiddleContainer.SelectedIndex = 1;
        }


        /// <summary>
        /// Clears the grid's children and adds one NotificationGroup per GroupNotifyData in list
        /// order, each in the row matching its position; for example the third entry lands in row
        /// 2.
        /// </summary>
        private void MakeInfosPageContent(Grid grid)
        {
            grid.Children.Clear();

            for (int i = 0; i < NotificationManager.Current.ListDataList.Count; i++)
            {
                RowDefinition rowDef = new RowDefinition{ Height = GridLength.Auto};
                grid.RowDefinitions.Add(rowDef);
            }

            int row = 0;
            foreach (Weldalio.Context.Misc.GroupNotifyData data in NotificationManager.Current.ListDataList)
            {
                // The data's integer GropuType is cast to NotificationType to choose the kind of
                // group.
                NotificationGroup temp_notification = new NotificationGroup((NotificationType)data.GropuType);
                // Items that already are NotifyData are kept as they are; any other item is
                // wrapped through the NotifyData constructor.
                temp_notification.DataList = data.DataList.ConvertAll(item => item as NotifyData ?? new NotifyData(item));
                Grid.SetRow(temp_notification, row);
                grid.Children.Add(temp_notification);
                row++;
            }
            // The tip is recomputed after the rebuild, so it matches the data that was just
            // loaded.
            if (NotificationManager.Current.HasMessage())
            {
                TipLab.Visibility = Visibility.Collapsed;
            }
            else
            {
                TipLab.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds the settings page: a right-aligned column header, a divider line, then one
        /// SetItem per notification type, each given SaveTip as its callback, all inside a panel
        /// indented by 15.
        /// </summary>
        private UIElement MakeSetPageContent()
        {
            DockPanel doc = new DockPanel();

            Label subscripLab = new Label() { Margin = new Thickness(0, 0, 15, 0) };
            subscripLab.set_ui_text("NotificationCenterWidget.Subscrip");
            Label popLab = new Label() { Margin = new Thickness(0, 0, 10, 0) };
            popLab.set_ui_text("NotificationCenterWidget.Popu");

            DockPanel titlePanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 5) };
            // popLab is docked first, so it sits rightmost with subscripLab to its left.
            titlePanel.AddChild(popLab, Dock.Right);
            titlePanel.AddChild(subscripLab, Dock.Right);

            Rectangle line = new Rectangle() { Height = 1, Margin = new Thickness(0, 0, 0, 5) };
            // SetResourceReference keeps the line's brushes bound to the resource key, so they
            // follow later changes to that resource.
            line.SetResourceReference(Shape.FillProperty, "Brush.Module");
            line.SetResourceReference(Shape.StrokeProperty, "Brush.Module");
            doc.AddChild(titlePanel, Dock.Top);
            doc.AddChild(line, Dock.Top);

            DockPanel SetItem1 = new DockPanel();
            // Docked to the top one after another, so the types appear in this order from top to
            // bottom.
            SetItem1.AddChild(new SetItem(NotificationType.Trade, SaveTip), Dock.Top);
            SetItem1.AddChild(new SetItem(NotificationType.System, SaveTip), Dock.Top);
            SetItem1.AddChild(new SetItem(NotificationType.T2, SaveTip), Dock.Top);
            SetItem1.AddChild(new SetItem(NotificationType.Agent, SaveTip), Dock.Top);
            SetItem1.AddChild(new SetItem(NotificationType.Public, SaveTip), Dock.Top);

            DockPanel TempDoc = new DockPanel() { Margin = new Thickness(15, 0, 0, 0) };
            TempDoc.AddChild(doc, Dock.Top);
            TempDoc.AddChild(SetItem1, Dock.Top);
            // As the last child, this empty label takes up the remaining space below the items.
            TempDoc.AddChild(new Label(), Dock.Top);
            return TempDoc;
        }

        /// <summary>
        /// Moves the group whose type matches the incoming data to row 0 and renumbers the rest in
        /// their previous row order. Example: groups in rows 0, 1 and 2, with the one in row 2
        /// matching, end up as 2→0, 0→1, 1→2. If no group matches, the rest are simply renumbered
        /// from 0 in their current order.
        /// </summary>
        private void NotifyIncome(object obj,NotifyIncomeArgs e)
        {
            // Collapsed without checking HasMessage, since an arriving notification means there is
            // something to list.
            TipLab.Visibility = Visibility.Collapsed;

            List<NotificationGroup> tempList = new List<NotificationGroup>();
            NotificationGroup FirtstList=null;
            foreach (Object child in PageInfosGrid.Children)
            {
                NotificationGroup t=child as NotificationGroup;
                // The event carries an integer type, so the group's NotificationType is cast to
                // int before comparing.
                if (e.data.GropuType.Equals((int)t.GropuType))
                {
                    FirtstList = t;
                }
                else
                {
                    tempList.Add(t);
                }
            }
            // Sorts by the existing row rather than child order, because earlier calls changed
            // rows without reordering Children.
            tempList.Sort((a, b) => Grid.GetRow(a).CompareTo(Grid.GetRow(b)));
            if (FirtstList!=null)
            {
                tempList.Insert(0, FirtstList);
            }
            int row = 0;
            foreach (NotificationGroup ng in tempList)
            {
                Grid.SetRow(ng, row);
                row++;
            }

        }

        /// <summary>
        /// Used as the callback for each SetItem; it shows a short success tip placed to the right
        /// of the title label.
        /// </summary>
        private void SaveTip(object sender, RoutedEventArgs e)
        {
            TippBox Tipp = new TippBox("Common.SettingSuccess",TitleLab) { Margin=new Thickness(15,0,0,0)};
            Tipp.SetPlacementTarget(System.Windows.Controls.Primitives.PlacementMode.Right);
            Tipp.Show();
        }

        /// <summary>
        /// Builds the menu only while ServerMenu is null. Each item shows the server ip on the left
        /// and a ping label on the right, stores its ServerInfo in Tag for the check-mark pass, and
        /// switches NotificationClient to that server when clicked.
        /// </summary>
        private ContextMenu MakeServersMenu()
        {

            if (ServerMenu == null)
            {
                ServerInfo current = NotificationClient.Current.GetCurrentServer();
                List<ServerInfo> infos = NotificationClient.Current.GetServerInfos();
                ServerMenu = new ContextMenu();
                foreach (ServerInfo info in infos)
                {
                    Label pingLabel = new Label() { Margin = new Thickness(10,0,0,0),Tag=info, VerticalAlignment = VerticalAlignment.Center };
                    PingListLabel.Add(pingLabel);
                    DockPanel Doc = new DockPanel();
                    Label ipLabel = new Label() { Content = info.ip, VerticalAlignment = VerticalAlignment.Center };
                    // One fixed ip is drawn with the Brush.Macro foreground.
                    if (info.ip == "172.19.80.146")
                    {
                        ipLabel.SetForegroundKey("Brush.Macro");
                    }
                    Doc.Children.Add(ipLabel);
                    Doc.Children.Add(pingLabel);
                    DockPanel.SetDock(ipLabel, Dock.Left);
                    DockPanel.SetDock(pingLabel, Dock.Right);

                    MenuItem mItem = new MenuItem
                    {
                        Header = Doc,
                        Tag = info

                    };

                    ServerMenu.Items.Add(mItem);
                    // Since C# 5, foreach gives each iteration a fresh variable, so each item's
                    // lambda captures its own server.
                    mItem.Click += (sender, e) =>
                   {
                       NotificationClient.Current.SwitchServer(info);
                   };
                   
                    
                }
            }
            return ServerMenu;
        }

        /// <summary>
        /// Adds a connection-status icon to the footer. The Onlined and Offlined events swap its
        /// image and update IsOnline, hovering rebuilds the tooltip, and pressing opens the cached
        /// server menu above the icon with the current server checked.
        /// </summary>
        private void MakeServerIcon(DockPanel doc)
        {
            Label show_image = new Label() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Height = 22, Width=22, Padding = new Thickness(3, 5, 3, 0), Margin = new Thickness(2, 0, 2, 0) };
            WeldalioIcon status_connect_normal = new WeldalioIcon("DrawingGroup.Connected");
            WeldalioIcon status_disconnect_normal = new WeldalioIcon("DrawingGroup.Disconnected");

            
            NotificationClient.Current.Onlined += (sender, e) =>
            {
                show_image.Content = status_connect_normal;
                IsOnline = true;
            };
           
            
            NotificationClient.Current.Offlined += (sender, e) =>
             {
                 show_image.Content = status_disconnect_normal;
                 IsOnline = false;
                 // MouseEnter replaces this tooltip on hover; while offline, GetServerInformation
                 // returns the same text.
                 show_image.ToolTip = "服务已断开";
             };


            // Shows the connected image before any event arrives, matching IsOnline's initial
            // true.
            show_image.Content = status_connect_normal;
            show_image.MouseEnter += (sender,e) =>
             {
                 show_image.ToolTip = this.GetServerInformation();
             };
            show_image.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                
                
                // With no servers there is nothing to list, so the menu is not opened.
                if (NotificationClient.Current.GetServerInfos().Count == 0)
                {
                    return;
                }
                
                ServerInfo current = NotificationClient.Current.GetCurrentServer();
                

                // Calls MakeServersMenu each time, but after the first press it returns the same
                // cached menu.
                ServerMenu = MakeServersMenu();
                ServerMenu.PlacementTarget = show_image;
                ServerMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                ServerMenu.IsOpen = true;

                // An item is checked only if its Tag ip equals the current server's ip and the
                // client is online; while offline, every item is unchecked, including the current
                // server.
                foreach (Object mitem in ServerMenu.Items)
                {
                    if (mitem is MenuItem)
                    {
                        if ((mitem as MenuItem).Tag != null)
                        {
                            ServerInfo info = (ServerInfo)(mitem as MenuItem).Tag;
                            if ( current.ip != null && current.ip.Equals(info.ip))
                            {
                                if (IsOnline)
                                {
                                    (mitem as MenuItem).IsChecked = true;
                                }
                                else
                                {
                                    (mitem as MenuItem).IsChecked =false;
                                }
                            }
                            else
                            {
                                (mitem as MenuItem).IsChecked = false;
                            }
                        }
                    }
                }
            };
            doc.AddChild(show_image, Dock.Left);
        }

        /// <summary>
        /// Returns a plain string when there are no servers or the connection is down (null or
        /// empty ip, or IsOnline false); otherwise it returns a small panel with a heading line and
        /// the ip followed by a status text. Either form works as ToolTip content.
        /// </summary>
        private Object GetServerInformation()
        {
            if (NotificationClient.Current.GetServerInfos().Count == 0)
            {
                return "无站点信息";
            }
            ServerInfo info = NotificationClient.Current.GetCurrentServer();
            if (info.ip==null||info.ip == ""||!IsOnline)
            {
                return "服务已断开";
            }
            DockPanel doc = new DockPanel();
            Label firt = new Label() { Content = "连接信息" };
            Label ServerIpLab = new Label() ;

            DockPanel.SetDock(firt, Dock.Top);
            DockPanel.SetDock(ServerIpLab, Dock.Top);

            doc.Children.Add(firt);
            doc.Children.Add(ServerIpLab);

            String IpText =   info.ip + "：" + "已连接";
            ServerIpLab.Content = IpText;
            return doc;
        }

        /// <summary>
        /// The layout's content is the MainDock that the constructor assembled.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout
            {
                Content = MainDock
            };
        }

        /// <summary>
        /// Left empty, as are StartDataFeed and StopDataFeed: the panel does nothing on market
        /// changes or data feed start and stop.
        /// </summary>
        public override void MarketChanged(String market)
        {
         
        }

        public override void StartDataFeed()
        {
          
        }

        public override void StopDataFeed()
        {
       
        }

        /// <summary>
        /// Returns at once when there are no messages. Otherwise it detaches NotifyData.HiddenEvent
        /// from the parent window's Deactivated event while the modal confirmation is open, since
        /// the dialog taking focus deactivates that window, and reattaches it on both outcomes.
        /// </summary>
        private void ClearAllLab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!NotificationManager.Current.HasMessage())
            {
                return;
            }
            var window = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            window.Deactivated -= NotifyData.HiddenEvent;

            NotifyBox box = new NotifyBox() { Mode = Weldalio.Sdk.NotifyType.Custom};
            box.MessageContent.set_ui_text("NotificationCenterWidget.AskClear");
            box.MessageContent.TextWrapping = TextWrapping.Wrap;

            box.MessageTitle.Visibility = Visibility.Collapsed;
            var button = box.RightButton;
            // The box's right button is relabeled as the cancel action.
            button.SetContentKey("Common.DialogCancel");

            WeldalioIcon waring = new WeldalioIcon("DrawingGroup.About");
            box.ImageLabel.Content = waring;
            box.ImageLabel.Visibility = Visibility.Visible;
            waring.Width = 30;
            waring.Height = 30;
            box.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            box.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // Owned by and centered on the application's main window; ShowDialog blocks until the
            // dialog closes.
            var box_window = box.MakeNotifyWindow(box, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            box_window.ShowInTaskbar = false;
            bool? dialog_result = box_window.ShowDialog();
            // Only an explicit true result removes all notifications and rebuilds the grid, which
            // also recomputes the tip from HasMessage; a false or null result changes nothing but
            // the handler reattachment.
            if (dialog_result.HasValue && dialog_result.Value)
            {
                NotificationManager.Current.RemoveAll();
                MakeInfosPageContent(PageInfosGrid);
                window.Deactivated += NotifyData.HiddenEvent;
                return;
            }
            else
            {
                window.Deactivated += NotifyData.HiddenEvent;
                return;
            }
        }
    }
}
