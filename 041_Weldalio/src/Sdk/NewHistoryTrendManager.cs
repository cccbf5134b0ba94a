/*
 * Keeps one history-trend playback window and its widget for the whole process, and saves their
 * layout per account in an XML file. Instance builds the manager on first use. The constructor
 * loads the saved TrendDetailsState, or falls back to defaults. On the first call,
 * ShowHistoryTrendWindow creates the window and widget and attaches the Loaded, SizeChanged,
 * IsVisibleChanged and Closing handlers. Later calls only push the new security, date and date
 * list into the same widget. Closing is turned into a hide, and every hide writes State back to
 * the file, so size and state changes recorded by SizeChanged survive a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Tool;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 分时回放窗口基础类
    /// </summary>
    public class NewHistoryTrendManager
    {
        /// <summary>
        /// 单例对象
        /// </summary>
        private static volatile NewHistoryTrendManager _instance;
        /// <summary>
        /// 加载状态，大小，窗口状态等各种
        /// </summary>
        public TrendDetailsState State { get; }
        /// <summary>
        /// 配置文件所在目录，根据account分开
        /// </summary>
        private static string LocalFilePath
        {
            get
            {
                // The path depends on the account of the current token at the time of each read,
                // so every login reads and writes its own users/<account>/TrendPlayback folder;
                // the folder is created here so that a later save can write the file.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
                    NewProtocol.CurrentToken.Info.Account, "TrendPlayback");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return Path.Combine(path, "HistoryTrendConfig.xml");
            }
        }

        /// <summary>
        /// 用于新历史分时指标配置的Key
        /// </summary>
        public HashSet<string> AllIndicatorKeys { get; } = new HashSet<string>()
        {
            indictorskeys.VolumePack,
            indictorskeys.YestodayVolumePack,
            indictorskeys.VolumeRatioPack,
            indictorskeys.MacdPack,
            indictorskeys.KdjPack,
            indictorskeys.RsiPack,
            indictorskeys.BollfsPack,
            indictorskeys.Trend9ZhuanPack,
        };


        /// <summary>
        /// 构造函数 对加载状态进行初始化
        /// </summary>
        public NewHistoryTrendManager()
        {
            if (File.Exists(LocalFilePath))
            {
                // If the result is not a TrendDetailsState, the as-cast gives null and the default
                // branch below still runs.
                this.State = Utility.DeserializeWithXML(typeof(TrendDetailsState), LocalFilePath) as TrendDetailsState;
            }

            if (this.State == null)
            {
                // Defaults are a 740×450 normal window, speed level 120, the trend-and-MA and
                // volume indicators, and a collapsed right grid.
                this.State = new TrendDetailsState();
                this.State.WindowSize = new Size(740, 450);
                this.State.WindowState = WindowState.Normal;
                this.State.IsShowAution = false;
                this.State.SpeedLevel = 120;
                this.State.SelectedIndicators = new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                this.State.RightGridVisibility = Visibility.Collapsed;
            }
            else
            {
                // Duplicate keys from the file are removed, and first-seen order is kept: [Volume,
                // Volume, Macd] becomes [Volume, Macd].
                State.SelectedIndicators = State.SelectedIndicators.Distinct().ToList();
            }
        }

        /// <summary>
        /// 进行单例初始化
        /// </summary>
        public static NewHistoryTrendManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from each building a
                // manager.
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new NewHistoryTrendManager();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// 新历史分时控件
        /// </summary>
        private Widget NewHistoryTrendWidget { get; set; }
        /// <summary>
        /// 新历史分时窗口
        /// </summary>
        private WeldalioWindow NewHistoryTrendWindow { get; set; }

        /// <summary>
        /// 显示历史分时窗口
        /// </summary>
        /// <param name="security">当前显示品种信息</param>
        /// <param name="playDate">当前日期</param>
        /// <param name="dateList">历史日期列表</param>
        public void ShowHistoryTrendWindow(Security security, DateTime playDate, List<DateTime> dateList)
        {
            // Reuse path: the widget keeps running and only its inputs change. The window is moved
            // back to the bottom-left only when it is hidden, so a visible window stays where the
            // user put it.
            if (NewHistoryTrendWidget != null && NewHistoryTrendWindow != null)
            {
                (NewHistoryTrendWidget as ISecuritySettable).Security = security;
                (NewHistoryTrendWidget as ITrendPlaybackDate).PlayDate = playDate;
                (NewHistoryTrendWidget as INewHistoryTrendDate).AllDates = dateList;
                if (!NewHistoryTrendWindow.IsVisible)
                {
                    ResetWindowToLeftBottom(NewHistoryTrendWindow);
                    NewHistoryTrendWindow.Show();
                }

                // Returning here stops the event handlers below from being attached a second time.
                return;
            }

            NewHistoryTrendWindow = new WeldalioWindow(false, false);
            NewHistoryTrendWindow.SetTitleContentByKey("Charting.HistoryTrend");
            NewHistoryTrendWindow.Title = Languages.GetCurrentLanguageText("历史分时");

            NewHistoryTrendWidget = ModuleHost.CreateWidget(WidgetKeys.NewHistoryTrend);
            (NewHistoryTrendWidget as ISecuritySettable).Security = security;
            (NewHistoryTrendWidget as ITrendPlaybackDate).PlayDate = playDate;
            (NewHistoryTrendWidget as INewHistoryTrendDate).AllDates = dateList;


            // Owner must be set before ResetWindowToLeftBottom, which reads the owner's position,
            // size and window state.
            NewHistoryTrendWindow.Content = NewHistoryTrendWidget;
            NewHistoryTrendWindow.Owner = Application.Current.MainWindow;
            NewHistoryTrendWindow.EnableEscapeQuit();
            NewHistoryTrendWindow.EnableDragging(false);
            NewHistoryTrendWindow.ShowInTaskbar = true;
            // Width and height come from the saved normal-state size. A saved size below the
            // 600×400 minimum is held at that minimum by WPF.
            NewHistoryTrendWindow.Width = State.WindowSize.Width;
            NewHistoryTrendWindow.Height = State.WindowSize.Height;
            NewHistoryTrendWindow.MinWidth = 600;
            NewHistoryTrendWindow.MinHeight = 400;


            ResetWindowToLeftBottom(NewHistoryTrendWindow);

            // Loaded removes itself after its first run, so the saved WindowState is applied only
            // once.
            NewHistoryTrendWindow.Loaded += NewHistoryTrendWindow_Loaded;
            NewHistoryTrendWindow.SizeChanged += NewHistoryTrendWindow_SizeChanged;
            NewHistoryTrendWindow.IsVisibleChanged += NewHistoryTrendWindow_IsVisibleChanged;
            // Closing is cancelled, so this single window and widget stay valid in the fields for
            // later calls.
            NewHistoryTrendWindow.Closing += NewHistoryTrendWindow_Closing;
            NewHistoryTrendWindow.Show();
        }

        /// <summary>
        /// 窗口关闭的时候进行隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewHistoryTrendWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HideHistoryWindow();
            // Cancelling keeps the window object alive. The hide raises IsVisibleChanged, and that
            // handler saves State.
            e.Cancel = true;
        }

        /// <summary>
        /// 判断当前窗口是否处于显示状态
        /// </summary>
        /// <returns></returns>
        public bool IsHistoryWindowVisible()
        {
            // Returns false before the window has been created for the first time.
            return NewHistoryTrendWindow != null && NewHistoryTrendWindow.IsVisible;
        }

        /// <summary>
        /// 主动隐藏历史分时窗口
        /// </summary>
        public void HideHistoryWindow()
        {
            if (NewHistoryTrendWindow != null && NewHistoryTrendWindow.IsVisible)
            {
                NewHistoryTrendWindow.Hide();
            }
        }

        /// <summary>
        /// 窗口显示状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewHistoryTrendWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // State is saved only on the change to hidden, and not on show.
            if (false == ((bool)e.NewValue))
            {
                Utility.SerializeWithXML(typeof(TrendDetailsState), State, LocalFilePath);
            }
        }

        /// <summary>
        /// stock-draw和future-draw发生浮动图时，切换显示日均线和五日线
        /// </summary>
        /// <param name="e"></param>
        public void RaiseOverlapEvent(EventArgs e)
        {
            // Does nothing until ShowHistoryTrendWindow has created the widget.
            if (NewHistoryTrendWidget != null)
            {
                (NewHistoryTrendWidget as INewHistoryTrendOverlap).RaiseOverlapEvent(e);
            }
        }

        /// <summary>
        /// 负责加正确的大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NewHistoryTrendWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).Loaded -= NewHistoryTrendWindow_Loaded;
            var wnd = sender as WeldalioWindow;
            // Hides the caption bar and restores the saved window state, for example Maximized,
            // once the window has loaded.
            wnd.CaptionBar.Visibility = Visibility.Collapsed;
            wnd.WindowState = State.WindowState;
        }
        /// <summary>
        /// 负责维护窗口大小的记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NewHistoryTrendWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var wnd = sender as WeldalioWindow;
            // Size changes raised before the window has loaded are not recorded in State.
            if (false == wnd.IsLoaded)
            {
                return;
            }

            // Only a Normal-state size is stored, so maximizing keeps the restore size: with
            // 800×500 saved, a maximize to full screen leaves WindowSize at 800×500 and sets
            // WindowState to Maximized.
            if (wnd.WindowState == WindowState.Normal)
            {
                State.WindowSize = e.NewSize;
            }

            State.WindowState = wnd.WindowState;
        }

        /// <summary>
        /// 当前窗口适配
        /// </summary>
        /// <param name="window"></param>
        private static void ResetWindowToLeftBottom(WeldalioWindow window)
        {
            var top = window.Owner.Top;
            var left = window.Owner.Left;

            // A maximized owner's Top and Left still hold its restore position, so the screen
            // point of the main window's client origin is used instead. It is divided by
            // dpi_scale, and the fixed offsets are applied: (16, 16) at scale 2 gives top 0, left
            // 16. The main window is the owner set in ShowHistoryTrendWindow.
            if (window.Owner.WindowState == WindowState.Maximized)
            {
                var pt = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                var dpi = OS.dpi_scale;
                var realpt = new Point(pt.X / dpi, pt.Y / dpi);
                top = realpt.Y - 8;
                left = realpt.X + 8;
            }
            // Aligns the bottom edge with the owner's bottom: owner top 100, ActualHeight 900 and
            // window height 450 give Top = 100 + 450 = 550.
            window.Top = top + (window.Owner.ActualHeight - window.Height);
            window.Left = left;
        }

        /// <summary>
        /// 获取key
        /// </summary>
        public List<string> SelectedIndicators
        {
            // Returns the live list inside State, so changes made by callers are written out on
            // the next hide.
            get { return State.SelectedIndicators; }
        }

        /// <summary>
        /// 判断是否支持分时回放
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static bool IsSupportPlayback(Security security)
        {
            // Static and independent of the window, so callers can check support before Instance
            // is ever built.
            return security.IsSupportTrendReplay();
        }

        /// <summary>
        /// 单例线程锁
        /// </summary>
        private static object _sync { get; } = new object();

    }
}
