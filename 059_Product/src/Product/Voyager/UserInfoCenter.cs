/*
 * Builds the title-bar account button (round avatar, account name, an L2 badge and a drop-down
 * arrow) and opens an account popup when it is clicked. It also runs background entitlement
 * checks. A minute-based timer warns Level-2 users when their remaining days are low, and one
 * password-change bubble is shown per user. Three hourly-or-slower timers re-check remaining days
 * for paid features and publish close events once a right is gone. The remaining Level-2 days and
 * end time are static, so all instances share them, and ShowLevel2ServiceDialog passes them on to
 * the Level-2 dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using Weldalio.Sdk.Controls;
using Weldalio.CompositeControl;
using static Weldalio.CompositeControl.Level2SettinHome;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Context.Misc;
using System.Xml.Linq;
using Product.Voyager.BaseControl;
using System.Timers;
using System.Text.Json;

namespace Product.Voyager
{
    public partial class UserInfoCenter : Border
    {
        /// <summary>
        /// 剩余天数，Double.NaN代表没有取到
        /// </summary>
        public static double leftDays = Double.NaN;
        /// <summary>
        /// Shared by every instance and filled together with leftDays by the one background fetch
        /// in InitSubscribeEvent.
        /// </summary>
        public static DateTime EndTime;
        /// <summary>
        /// With StaysOpen false, a click outside the low-days warning closes it without waiting for
        /// the 10-second close tick.
        /// </summary>
        private Popup LeftDaysPopup = new Popup() { StaysOpen = false };
        private WeldalioPopUp CheckSecurityPopup = new WeldalioPopUp { StaysOpen = true };
        /// <summary>
        /// Feature-right timers; they have AutoReset set, so they keep firing at their interval
        /// until a check stops them, and their Elapsed handlers run off the UI thread.
        /// </summary>
        readonly System.Timers.Timer _aiTopBottomCheckTimer;
        readonly System.Timers.Timer _mainCapitalCheckTimer;
        readonly System.Timers.Timer _magicWaveCheckTimer;
        /// <summary>
        /// Event handles kept after subscribing, so a purchase published elsewhere restarts the
        /// matching check.
        /// </summary>
        AiTopBottomBuyEvent _buyAiTopBottomEvent = null;
        MainCapitalBuyEvent _buyMainCapitalEvent = null;
        MagicWaveBuyEvent _buyMagicWaveEvent = null;
        OpenPermeissionEvent _openPermeissionEvent = null;
        /// <summary>
        /// The whole control is this button; its content is the layout grid, and its Click toggles
        /// the account popup.
        /// </summary>
        TransparentButton BaseButton = new TransparentButton() { Padding = new Thickness(9, 0, 0, 0), Height = 31 };
        /// <summary>
        /// Set once the server reports a simple password; it is read by the 30-second security
        /// tick.
        /// </summary>
        private bool needShowModifyPassWordTip;
        /// <summary>
        /// Starts as the one-minute low-days check and is then reused as the 10-second closer for
        /// the warning popup.
        /// </summary>
        System.Windows.Threading.DispatcherTimer tip_timer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Threading.DispatcherTimer CheckSecurityTimer = new System.Windows.Threading.DispatcherTimer();
        System.Windows.Controls.Label name_label;

        /// <summary>
        /// The timers are created first because InitSubscribeEvent starts them, and CreateLayout
        /// runs before InitEventAndDoSubscribe because the mouse handlers use name_label, which
        /// only the layout assigns.
        /// </summary>
        public UserInfoCenter()
        {
            _aiTopBottomCheckTimer = new System.Timers.Timer() { AutoReset = true };
            _mainCapitalCheckTimer = new System.Timers.Timer() { AutoReset = true };
            _magicWaveCheckTimer = new System.Timers.Timer() { AutoReset = true };
            Grid content_grid = new Grid();
            CreateLayout(content_grid);
            BaseButton.Content = content_grid;
            Child = BaseButton;
            InitEventAndDoSubscribe();
        }




        /// <summary>
        /// Mouse enter and leave switch the name between the C1 and C2 brush keys, so the hover
        /// colour follows the theme; after that the password tip and the subscriptions are set up.
        /// </summary>
        private void InitEventAndDoSubscribe()
        {//MouseEnter,MouseLeave是为了设置字体颜色
            this.MouseEnter += delegate (object sender, System.Windows.Input.MouseEventArgs e)
            {
                name_label.SetForegroundKey(Weldalio.UI.BrushKeys.C1);
            };
            this.MouseLeave += delegate (object sender, System.Windows.Input.MouseEventArgs e)
            {
                name_label.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            };
            this.MouseLeftButtonDown += delegate (object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                if (e.ClickCount == 2)//清除掉双击时候窗口行为
                    e.Handled = true;
            };

            ShowPasswordToChange();
            InitSubscribeEvent();
        }

        private void InitSubscribeEvent()
        {
            // Only Level-2 accounts get the low-days timer; the first tick comes one minute after
            // construction.
            if (CurrentToken.AuthPassport.IsLevel2())
            {
                tip_timer.Interval = new TimeSpan(0, 1, 0);
                tip_timer.Tick += new EventHandler(OnCheckLeftdays);
                tip_timer.Start();
                // leftDays is static, so only the first instance to see NaN starts a fetch.
                // Double.NaN.Equals is true for NaN, unlike ==, so this test works. The fetch runs
                // on a worker thread and writes the shared fields when it finishes.
                if (Double.NaN.Equals(leftDays))
                {
                    Task.Run(async () =>
                    {
                        Level2PermissionTime level2PermissionTime = await Level2SettinHome.GetLevel2PermissionTime();
                        UserInfoCenter.leftDays = level2PermissionTime.LeftDays;
                        EndTime = level2PermissionTime.EndTime;
                    });
                }
            }
            // Any publisher of OpenPermeissionEvent opens the Level-2 service dialog through this
            // control.
            _openPermeissionEvent = AggregatorInstance.EventAggregator.GetEvent<OpenPermeissionEvent>();
            _openPermeissionEvent.Subscribe(() =>
                {
                    ShowLevel2ServiceDialog();
                });
            #region AI顶点，AI底点，Main资金
            // Each check runs once now and again on every matching purchase event. The Start
            // methods detach their Elapsed handler before they attach it again, so restarting
            // never adds a second handler.
            StartAiTopBottomCheck();
            _buyAiTopBottomEvent = AggregatorInstance.EventAggregator.GetEvent<AiTopBottomBuyEvent>();
            _buyAiTopBottomEvent.Subscribe(() =>
                {
                    StartAiTopBottomCheck();
                });

            StartMainCapitalCheck();
            _buyMainCapitalEvent = AggregatorInstance.EventAggregator.GetEvent<MainCapitalBuyEvent>();
            _buyMainCapitalEvent.Subscribe(() =>
                {
                    StartMainCapitalCheck();
                });

            StartMagicWaveCheck();
            _buyMagicWaveEvent = AggregatorInstance.EventAggregator.GetEvent<MagicWaveBuyEvent>();
            _buyMagicWaveEvent.Subscribe(() =>
                {
                    StartMagicWaveCheck();
                });
            #endregion
        }

        /// <summary>
        /// _popup is tested directly instead of through the Popup getter, which would create it. So
        /// only the first click sets the child, the 160-pixel width and the placement under the
        /// button; later clicks only toggle it.
        /// </summary>
        private void PopControl(object obj, RoutedEventArgs e)
        {
            if (_popup == null)
            {
                Popup.Child = new UserInfoCenterPopuoControl()
                {
                    Width = 160
                };
                Popup.PlacementTarget = BaseButton;
                Popup.Placement = PlacementMode.Bottom;
                Popup.VerticalOffset = 1;
            }
            // Pending self-stock changes are written out with the Replace option before the
            // account menu opens.
            if (NewProtocol.SelfStock.IsSelfStockChanged)
                NewProtocol.SelfStock.SyncNow(SelfStockOptions.Replace);
            WeldalioBratenor.Current.SendActionAnywhere(25068, PageNames.GlobalPage, BratenorInputDevice.Mouse, BratenorUserInput.LButtonDown, BratenorBurying.ElementClick, "切换账号", "账户设置");
            // Toggling lets a second click on the button close a popup that is already open;
            // Handled stops the click from bubbling to the window.
            Popup.IsOpen = !Popup.IsOpen;
            e.Handled = true;
        }

        private void ShowPasswordToChange()
        {
            var currentUser = NewProtocol.UserRecordHistory.FindUserhistoryRecord(UserName);
            // Shown when the stored history record is flagged for a password prompt. Otherwise
            // non-guest users get a server check of password strength, at most once per day
            // marker.
            if (currentUser.NeetPromptChangePassword)
            {
                TextBlock tip1 = new TextBlock() { Text = "为了您的账号安全，请及时" };
                TextBlock modify = new TextBlock() { Text = "修改密码", TextDecorations = TextDecorations.Underline };
                modify.MouseEnter += (sender, e) => { modify.Cursor = System.Windows.Input.Cursors.Hand; };
                modify.MouseLeave += (sender, e) => { modify.Cursor = System.Windows.Input.Cursors.Arrow; };
                modify.MouseLeftButtonDown += (sender, e) =>
                {
                    // The change-password page opens only when the main window is an
                    // InstanceWindow whose "changePw" web window holds a CefWinformBrowser; if
                    // either is missing, nothing opens.
                    CefWinformBrowser web = null;
                    WeldalioWindow weldalioWindow = null;
                    var window = Application.Current.MainWindow as InstanceWindow;
                    if (window != null)
                    {
                        weldalioWindow = window.GetWebWindow("changePw");
                        // The size is set before the URL loads, and the window is centred on
                        // screen with dragging turned off.
                        weldalioWindow.Width = 777;
                        weldalioWindow.Height = 610;
                    }

                    if (weldalioWindow != null)
                        web = weldalioWindow.Content as CefWinformBrowser;

                    if (web != null)
                    {
                        string app_flag = "YOUR_APP_FLAG";
                        string bfid = "pcsource6";
                        web.Url = "http://upass.example/bind/modifypasswd?app_flag=" + app_flag + "&redir=&bfid=" + bfid;
                        weldalioWindow.EnableDragging(false);
                        weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        weldalioWindow.Show();
                    }

                    // The prompt flag is cleared and the history saved even when no browser window
                    // could be opened. So one click on the link stops the bubble on later starts.
                    var u = currentUser;
                    u.NeetPromptChangePassword = false;
                    NewProtocol.UserRecordHistory.UpdateUser(u);
                    NewProtocol.UserRecordHistory.Save(UserHistoryMD5Path);
                };
                tip1.Inlines.Add(modify);

                var tip = new BubbleTip(tip1) { Focusable = true };
                tip.PlacementTarget = this;


                #region Show后延2秒显示泡泡,15秒后自动隐藏
                // WPF can raise Loaded more than once, such as on re-parenting, and isShow stops
                // the bubble from opening twice.
                bool isShow = false;
                // The context is captured here on the UI thread, so the delay continuations, which
                // run on the thread pool, post their property changes back to it.
                var syncContext = SynchronizationContext.Current;
                this.Loaded += delegate
                {
                
                    Task.Delay(2000).ContinueWith(t =>
                     {
                         syncContext.Post(_ =>
                         {
                             if (!isShow)
                             {
                                 tip.IsOpen = true;
                                 tip.Focus();
                                 isShow = true;
                             }
                         }, null);

                     });

                    // Both delays count from the same Loaded event, so the bubble opens at 2 s and
                    // closes at 15 s, which keeps it visible for about 13 s.
                    Task.Delay(15000).ContinueWith(t =>
                     {
                         syncContext.Post(_ =>
                         {
                             if (tip.IsOpen)
                                 tip.IsOpen = false;
                         }, null);

                     });

                };
                #endregion
            }
            else if (!currentUser.IsGuest())
            {//提示非高密码账户修改密码
                //每天检查一次当前用户的密码是否是安全的，如果不安全显示修改密码提示（游客不需要）
                string checkTime = WeldalioFunctionManager.instance.GetValue("CheckLowSecurityUserTime");
                // The stored value is compared with today's date in yyyyMMdd form. If they differ,
                // the check is queued on the dispatcher instead of running inside the constructor.
                string today = DateTime.Now.ToString("yyyyMMdd");
                if (checkTime != today)
                {
                    this.Dispatcher.BeginInvoke((Action)CheckSecurity);
                }
            }




        }

        /// <summary>
        /// async void with a catch-all: a failed request, a body that is not XML or a missing
        /// ret/item element (which gives a NullReferenceException) all end silently with no tip.
        /// </summary>
        private async void CheckSecurity()
        {
            try
            {
                string result = await Globals.HttpGetStringAsync("http://auth.example/verify2?reqtype=verify_simple_passwd&userid=" + CurrentToken.Info.UserID + "&sessionid=" + NewProtocol.DataCenter.UserToken.Info.SessionID + "&show=1",false);
                if (!string.IsNullOrEmpty(result))
                {
                    var xe = XElement.Parse(result);
                    // A simple password counts as found only when ret's code is "0" and item's msg
                    // is "yes"; then a 30-second timer is started that calls OnCheckUserSecurity.
                    if (xe.Element("ret").Attribute("code").Value == "0"
                        && xe.Element("item").Attribute("msg").Value == "yes")
                    {
                        this.needShowModifyPassWordTip = true;
                        CheckSecurityTimer.Interval = new TimeSpan(0, 0, 30);
                        CheckSecurityTimer.Tick += new EventHandler(OnCheckUserSecurity);
                        CheckSecurityTimer.Start();
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The check waits until the parent window is active and not minimised, so a warning is
        /// never shown where the user cannot see it. While leftDays is still NaN, it keeps
        /// returning and the timer keeps ticking each minute.
        /// </summary>
        private void OnCheckLeftdays(object sender, EventArgs e)
        {
            WeldalioWindow window = WeldalioWindow.GetParentWindow(this);
            if (window != null && window.IsActive && window.WindowState != WindowState.Minimized)
            {
                if (Double.NaN.Equals(leftDays))
                {
                    return;
                }


                // At 7 days or fewer, the Level-2 renewal tip is shown under the control; at 8
                // days or more, no popup is shown.
                if (leftDays <= 7)
                {
                    LeftDaysPopup.Child = new UserLevel2DaysIsNotSupplyTip();
                    LeftDaysPopup.PlacementTarget = this;
                    LeftDaysPopup.Placement = PlacementMode.Bottom;
                    LeftDaysPopup.HorizontalOffset = 2;
                    LeftDaysPopup.IsOpen = true;
                }

                // Whatever the day count, the first real check turns the timer into a 10-second
                // closer, so the days warning is judged once per run. Removing a new delegate
                // works because delegates to the same method and target compare equal.
                tip_timer.Stop();
                tip_timer.Tick -= new EventHandler(OnCheckLeftdays);
                tip_timer.Interval = new TimeSpan(0, 0, 10);
                tip_timer.Tick += new EventHandler(CloseTipPopup);
                tip_timer.Start();
            }
        }

        /// <summary>
        /// Runs on every 10-second tick once the timer is switched; setting IsOpen to false again
        /// on a closed popup does nothing.
        /// </summary>
        private void CloseTipPopup(object sender, EventArgs e)
        {
            this.LeftDaysPopup.IsOpen = false;
        }

        private void CreateLayout(Grid grid)
        {
            Padding = new Thickness(9, 0, 0, 0);
            // Four columns: a 22 px avatar, the name sized to fit, an 18 px L2 badge and a 16 px
            // arrow.
            grid.set_grid_column_row(4, 1);
            grid.ColumnDefinitions[0].Width = new GridLength(22, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = GridLength.Auto;
            grid.ColumnDefinitions[2].Width = new GridLength(18, GridUnitType.Pixel);
            grid.ColumnDefinitions[3].Width = new GridLength(16, GridUnitType.Pixel);
            Border logo_image_round_border = new Border() { Height = 22, Width = 22 };//圆角图片
            // A circle centred at (11,11) with radius 11 fills the 22×22 border exactly, which
            // gives the avatar a round clip.
            logo_image_round_border.Clip = new EllipseGeometry(new Point(11, 11), 11, 11);
            // The avatar image arrives later, so the layout is built at once and the picture fills
            // in when the await finishes.
            Dispatcher.InvokeAsync(async () =>
            {
                logo_image_round_border.Child = await Level2SettinHome.MakeCurrentUserAvatarImage(22);
            });
            this.BaseButton.Click += PopControl;                                                                                      //行0:圆角图片，用户名 l2 旁边的箭头    

            set_grid_row_column_and_add_into_Grid(grid, logo_image_round_border, 0, 0);                                          //添加圆角图片:行0 列0
            name_label = create_user_name_label();                                                                               // 用户名
            // The 108 px limit stops long account names from pushing the badge and arrow away.
            name_label.MaxWidth = 108;
            name_label.VerticalAlignment = VerticalAlignment.Center;
            name_label.SetForegroundKey(Weldalio.UI.BrushKeys.C2);
            set_grid_row_column_and_add_into_Grid(grid, name_label, 0, 1);

           
            // The badge uses the DataRise brush for Level-2 accounts and the neutral C2 brush for
            // everyone else.
            bool IsL2 = CurrentToken.AuthPassport.IsLevel2();
            set_grid_row_column_and_add_into_Grid(grid, CreateLevel2Image("DrawingGroup.TitleL2Icon",
                IsL2 ? BrushKeys.DataRise : BrushKeys.C2), 0, 2);
            //添加三角的边距
            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.TitleTrangle")
            {
                Margin=new Thickness(0,3,0,0)
            };
            set_grid_row_column_and_add_into_Grid(grid, icon, 0, 3);                                              //行0: 用户名 l2 旁边的箭头    

        }



        /// <summary>
        /// A white 12×10 label sits behind the icon in a 16×16 cell, so the gaps in the L2 glyph
        /// show white instead of the title-bar background.
        /// </summary>
        private static Grid CreateLevel2Image(string Key, string BrushKey)
        {
            //大写的L2图标添加白色底
            Grid grid = new Grid() { Height = 16, Width = 16 };
            Label border = new Label
            {
                Height = 10,
                Width = 12,
                Background = System.Windows.Media.Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            grid.Children.Add(border);

            WeldalioIcon weldalioIcon = new WeldalioIcon(Key, BrushKey, BrushKey)
            {
                Margin = new Thickness(0, 1, 0, 1),
            };
            grid.Children.Add(weldalioIcon);
            return grid;
        }


        /// <summary>
        /// This static mouse handler opens the Level-2 purchase page in a web window, with its
        /// title in the current language, and records a purchase-click action.
        /// </summary>
        public static void GotoLevel2Page(object obj, System.Windows.Input.MouseButtonEventArgs e)
        {
            WindowsService.OpenWebWindow("http://activity.example/acmake/cache/2018.html?enter_sign=pc_weldalio_level2_tcxufei", Languages.GetCurrentLanguageText("Level2云端版", false));
            WeldalioBratenor.Current.SendActionNew(28878, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "全局", "Level-2服务", "TIP提示", "购买");
        }

        /// <summary>
        /// The label text is the current token's account name, read once when the label is created,
        /// with 4 px left and 2 px right padding.
        /// </summary>
        public static System.Windows.Controls.Label create_user_name_label()
        {
            System.Windows.Controls.Label userNameLabel = new System.Windows.Controls.Label()
            {
                Content = new TextBlock() { Text = CurrentToken.Info.Account },
                Padding = new System.Windows.Thickness(4, 0, 2, 0)
            };
            userNameLabel.SetFontSizeKey(FontKeys.Normal);
            return userNameLabel;
        }


        /// <summary>
        /// The first check decides the interval: with 3 or more days left, it re-checks every 24 h
        /// (86,400,000 ms); with 2 or fewer, including negatives, every 2 h (7,200,000 ms). When
        /// the result is null or exactly 0, the method returns with the timer stopped.
        /// </summary>
        private async Task StartMagicWaveCheck()
        {
            if (!CurrentToken.AuthPassport.IsMagicWave()) return;
            
            _magicWaveCheckTimer.Stop();
            _magicWaveCheckTimer.Elapsed -= MagicWaveCheckTimerElapsed;
            var leftDays = await MagicWaveLeftDays();
            if (leftDays is null or 0) return;
            var hours = leftDays <= 2 ? 2 : 24;
            _magicWaveCheckTimer.Interval = 1000 * 60 * 60 * hours;
            _magicWaveCheckTimer.Elapsed += MagicWaveCheckTimerElapsed;
            _magicWaveCheckTimer.Start();
        }

        /// <summary>
        /// When the days are unknown or used up, the passport is refreshed first. The close event
        /// is published and the timer stopped only if the refreshed passport no longer has the
        /// right; if it still has it, the timer keeps firing.
        /// </summary>
        private async void MagicWaveCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var leftDays = await MagicWaveLeftDays();
            if (leftDays is null or <= 0)
            {
                await NewProtocol.DataCenter.UpdatePassPort();
                Logger.Info("【请求通行证】");
                if (!CurrentToken.AuthPassport.IsMagicWave())
                {
                    Logger.Info("【神奇电波无权限】");
                    AggregatorInstance.EventAggregator.Publisher(new MagicWaveBuyEvent{IsOpen = false});
                    _magicWaveCheckTimer.Stop();
                }
                else Logger.Info("【神奇电波有权限】");
            }
            else  if (leftDays <= 2 )
                _magicWaveCheckTimer.Interval = (1000 * 60 * 60) * 2; // 还有两天重新设置为两小时提示一次
        }



        /// <summary>
        /// The product rights are refreshed before the remaining days are read, so each call
        /// reflects the server's current state.
        /// </summary>
        public static async Task<int?> MagicWaveLeftDays()
        {
            await ProductRights.Update();
            return ProductRights.GetMagicWaveRemainDays();
        }

        #region AI十大顶点
        private async Task StartAiTopBottomCheck()
        {
            if (!CurrentToken.AuthPassport.IsAITopBottom()) return;
            
            _aiTopBottomCheckTimer.Stop();
            _aiTopBottomCheckTimer.Elapsed -= AiTopBottomCheckTimerElapsed;
            var leftDays = await AiTopBottomLeftDays();
            if (leftDays is null or 0) return;
            var hours = leftDays <= 2 ? 2 : 24;
            _aiTopBottomCheckTimer.Interval = 1000 * 60 * 60 * hours;
            _aiTopBottomCheckTimer.Elapsed += AiTopBottomCheckTimerElapsed;
            _aiTopBottomCheckTimer.Start();
        }

        private async void AiTopBottomCheckTimerElapsed(object sender, ElapsedEventArgs e)
        { var leftDays = await AiTopBottomLeftDays();
            if (leftDays is null or <= 0)
            {
                await NewProtocol.DataCenter.UpdatePassPort();
                if (!CurrentToken.AuthPassport.IsAITopBottom())
                {
                    AggregatorInstance.EventAggregator.GetEvent<CloseAiTopBottomEvent>().Publish();
                    _aiTopBottomCheckTimer.Stop();
                }
            }
            else  if (leftDays <= 2 )
                _aiTopBottomCheckTimer.Interval = (1000 * 60 * 60) * 2;
        }

        /// <summary>
        /// Uses the official-site cookie and fetches a fresh one if it is empty. Only the JSON
        /// parsing sits inside the try, so a failure in the request itself reaches the caller.
        /// </summary>
        public static async Task<int?> AiTopBottomLeftDays()
        {
            int? result = null;
            var cookie = CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(cookie))
                cookie = await CookieManager.ForceGetCookie();
            var url = await  Globals.HttpGetStringAsync("http://apigate.example/d/charge/aiCNN/index.php?op=getBasicInfo", cookie);
            Logger.Debug($"剩余时间请求结果:{url}");
            try
            {
               using var json = JsonDocument.Parse(url);
                
                var root = json.RootElement;
                var statusCode = root.GetProperty("status_code").GetUInt32();
                // A non-zero status_code gives 0 days, which the Start method treats as "do not
                // schedule" and the Elapsed handler treats as expired. A missing or badly typed
                // property is logged and gives null.
                result = statusCode is not 0 ? 0 : root.GetProperty("data").GetProperty("remainDays").GetInt32();
            }
            catch (Exception e)
            {
               Logger.Warning(e.Message + e.StackTrace);
            }
            return result;
        }
        #endregion
        #region 主力密码神奇电波权限定时检查


        /// <summary>
        /// Same scheduling as the magic-wave check: null or 0 means no timer, 2 days or fewer means
        /// 2 h, otherwise 24 h.
        /// </summary>
        private async Task StartMainCapitalCheck()
        {
            if (!CurrentToken.AuthPassport.IsMainCapital()) return;
           
            _mainCapitalCheckTimer.Stop();
            _mainCapitalCheckTimer.Elapsed -= MainCapitalCheckTimerElapsed;
            var leftDays = await MainCapitalLeftDays();
            if (leftDays is null or 0) return;
            var hours = leftDays <= 2 ? 2 : 24;
            _mainCapitalCheckTimer.Interval = 1000 * 60 * 60 * hours;
            _mainCapitalCheckTimer.Elapsed += MainCapitalCheckTimerElapsed;
            _mainCapitalCheckTimer.Start();
        }

        /// <summary>
        /// Unlike the magic-wave handler, loss of the right publishes CloseMainCapitalEvent through
        /// GetEvent. It logs whether the passport still grants the right after its refresh.
        /// </summary>
        private async void MainCapitalCheckTimerElapsed(object sender, ElapsedEventArgs e)
        {

            var leftDays = await MainCapitalLeftDays();
            if (leftDays is null or <= 0)
            {
                await NewProtocol.DataCenter.UpdatePassPort();
                if (!CurrentToken.AuthPassport.IsMainCapital())
                {
                    Logger.Info("[MainCapital] 失去主力密码权限");
                    AggregatorInstance.EventAggregator.GetEvent<CloseMainCapitalEvent>().Publish();
                    _mainCapitalCheckTimer.Stop();
                }
                else Logger.Info("[MainCapital] 主力密码权限已到期，但是通行证权限未更新");
            }
            else  if (leftDays <= 2 )
                _mainCapitalCheckTimer.Interval = (1000 * 60 * 60) * 2; // 还有两天重新设置为两小时提示一次
        }

        /// <summary>
        /// Refreshes ProductRights before reading, so this shares one source with
        /// MagicWaveLeftDays.
        /// </summary>
        public static async Task<int?> MainCapitalLeftDays()
        {
            await ProductRights.Update();
            return ProductRights.GetMainCapitalRemainDays();
        }

        #endregion

        /// <summary>
        /// Sets the attached row and column before adding, so the child is placed correctly on its
        /// first layout pass.
        /// </summary>
        private void set_grid_row_column_and_add_into_Grid(Grid parent_grid,UIElement child_control, int row_index, int column_index)
        {
            Grid.SetRow(child_control, row_index);
            Grid.SetColumn(child_control, column_index);
            parent_grid.Children.Add(child_control);
        }

        /// <summary>
        /// 打开顶栏Level2会员权限弹窗
        /// </summary>
        public static void ShowLevel2ServiceDialog()
        {
            // The shared value is copied across before the dialog opens, so the dialog sees the
            // same remaining days, NaN included if the fetch has not finished.
            Level2SettinHome.LeftDays = UserInfoCenter.leftDays;
            TitleBarWidget.ShowLevel2ServieceDialog(true);
        }

        /// <summary>
        /// Lazily creates one light-dismiss popup per control; PopControl sets its content on first
        /// use.
        /// </summary>
        Popup Popup
        {
            get
            {
                if (_popup == null)
                {
                    _popup = new Popup
                    {

                        StaysOpen = false
                    };
                }
                return _popup;
            }
        }

        Popup _popup;
    }
}
