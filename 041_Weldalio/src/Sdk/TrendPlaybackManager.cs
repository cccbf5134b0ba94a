/*
 * Keeps the saved layout and indicator settings for the trend playback window and opens that
 * window on demand, one at a time. The lazily created instance loads its state from a per-account
 * XML file. ShowTrendPlaybackWindow either points the open widget at new values or builds a new
 * window and widget. This window really closes: Closed disposes the widget, clears the reference
 * that marks the window as open, and saves State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Misc;
using Weldalio.Context;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Settings loaded from and saved to the per-account TrendPlaybackConfig.xml.
    /// </summary>
    public class TrendDetailsState
    {
        public Size WindowSize { get; set; }
        public WindowState WindowState { get; set; }
        public int SpeedLevel { get; set; }
        public bool? IsShowAution { get; set; }
        public List<string> SelectedIndicators { get; set; }
        public Visibility RightGridVisibility { get; set; }
    }

    public class TrendPlaybackManager
    {
        /// <summary>
        /// Marked volatile so the double-checked read in Instance sees a fully constructed manager.
        /// </summary>
        private static volatile TrendPlaybackManager _instance;
        public TrendDetailsState State { get; }
        private static string LocalFilePath
        {
            get
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", NewProtocol.CurrentToken.Info.Account, "TrendPlayback");
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return System.IO.Path.Combine(path, "TrendPlaybackConfig.xml");
            }
        }

        public HashSet<string> AllIndicatorKeys { get; } = new HashSet<string>()
        {
            indictorskeys.VolumePack, indictorskeys.YestodayVolumePack, indictorskeys.VolumeRatioPack, indictorskeys.MacdPack, indictorskeys.KdjPack, indictorskeys.RsiPack, indictorskeys.BollfsPack, indictorskeys.Trend9ZhuanPack
        };

        /// <summary>
        /// Defaults apply when the file is missing or deserializes to null: 1100 by 600, normal
        /// window state, speed level 120, auction off, trend-and-MA plus volume indicators, right
        /// grid visible. A loaded list is de-duplicated, so a key saved twice appears once.
        /// </summary>
        public TrendPlaybackManager()
        {
            if (System.IO.File.Exists(LocalFilePath))
            {
                State = Utility.DeserializeWithXML(typeof(TrendDetailsState), LocalFilePath) as TrendDetailsState;
            }
            if (State == null)
            {
                State = new TrendDetailsState();
                State.WindowSize = new Size(1100, 600);
                State.WindowState = WindowState.Normal;
                State.SpeedLevel = 120;
                State.IsShowAution = false;
                State.SelectedIndicators = new List<string> { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                State.RightGridVisibility = Visibility.Visible;
            }
            else
            {
                State.SelectedIndicators = State.SelectedIndicators.Distinct().ToList();
            }
        }

        private static object _sync { get; } = new object();
        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists. The second
        /// check inside the lock stops two threads that both saw null from each building a manager.
        /// </summary>
        public static TrendPlaybackManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new TrendPlaybackManager();
                        }
                    }
                }
                return _instance;
            }
        }
        ModuleModel.Widget TrendPlayBackWidget { get; set; } = null;

        /// <summary>
        /// If a window is open, only the security changes and the current play date is kept.
        /// Otherwise a window opens with DateTime.MinValue as the play date.
        /// </summary>
        public void ShowTrendPlaybackWindow(Security security)
        {
            if (TrendPlayBackWidget != null)
            {
                (TrendPlayBackWidget as ISecuritySettable).Security = security;
                return;
            }
            this.ShowTrendPlaybackWindow(security, DateTime.MinValue);
        }

        /// <summary>
        /// A non-null widget means the window is open, so the widget gets the new values and no
        /// second window opens.
        /// </summary>
        public void ShowTrendPlaybackWindow(Security security, DateTime playDate)
        {
            if (TrendPlayBackWidget != null)
            {
                (TrendPlayBackWidget as ISecuritySettable).Security = security;
                (TrendPlayBackWidget as ITrendPlaybackDate).PlayDate = playDate;
                return;
            }
            // Owner, Width and Height are set before ResetWindowToRightBottom, because it reads
            // all three.
            var hevowindow = new WeldalioWindow(false);
            hevowindow.SetTitleContentByKey("Charting.TrendPlayback");
            hevowindow.Title = Languages.GetCurrentLanguageText("分时回放");
            TrendPlayBackWidget = ModuleHost.CreateWidget(WidgetKeys.TrendPlayback);
            (TrendPlayBackWidget as ISecuritySettable).Security = security;
            (TrendPlayBackWidget as ITrendPlaybackDate).PlayDate = playDate;
            hevowindow.Content = TrendPlayBackWidget;
            hevowindow.Owner = System.Windows.Application.Current.MainWindow;
            hevowindow.EnableEscapeQuit();
            hevowindow.EnableDragging(false);
            hevowindow.ShowInTaskbar = true;
            hevowindow.Width = State.WindowSize.Width;
            hevowindow.Height = State.WindowSize.Height;
            hevowindow.MinWidth = 600;
            hevowindow.MinHeight = 400;
            ResetWindowToRightBottom(hevowindow);
            hevowindow.Loaded += this.WeldalioWindow_Loaded;
            hevowindow.SizeChanged += this.WeldalioWindow_SizeChanged;
            // There is no Closing handler, so the window really closes and the next call builds a
            // fresh window and widget.
            hevowindow.Closed += this.WeldalioWindow_Closed;
            hevowindow.Show();
            TrendPlayBackWidget.Focus();
        }

        /// <summary>
        /// Runs once per window: it hides the caption bar and applies the saved window state.
        /// </summary>
        private void WeldalioWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).Loaded -= this.WeldalioWindow_Loaded;
            var weldalioWindow = sender as WeldalioWindow;
            weldalioWindow.CaptionBar.Visibility = Visibility.Collapsed;
            weldalioWindow.WindowState = this.State.WindowState;
        }

        /// <summary>
        /// Unhooks the handlers, disposes the widget and clears the reference so the next Show call
        /// builds anew, then saves State to the per-account file.
        /// </summary>
        private void WeldalioWindow_Closed(object sender, EventArgs e)
        {
            (sender as WeldalioWindow).SizeChanged -= this.WeldalioWindow_SizeChanged;
            (sender as WeldalioWindow).Closed -= this.WeldalioWindow_Closed;
            (TrendPlayBackWidget as IDisposable).Dispose();
            TrendPlayBackWidget = null;
            Utility.SerializeWithXML(typeof(TrendDetailsState), State, LocalFilePath);
        }

        /// <summary>
        /// Events before load are ignored, and size is kept only in the normal state, so restoring
        /// returns the window to its last normal size.
        /// </summary>
        private void WeldalioWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var sd = sender as WeldalioWindow;
            if (!sd.IsLoaded)
            {
                return;
            }

            if (sd.WindowState == WindowState.Normal)
            {
                State.WindowSize = e.NewSize;
            }

            State.WindowState = sd.WindowState;
        }

        /// <summary>
        /// Puts the window's bottom-right corner on the owner's bottom-right corner. For a
        /// maximized owner, the main window's screen origin is converted to device-independent
        /// units with the DPI scale and moved 16 up and 16 left. For example, at scale 2 a point
        /// (0, 0) gives top and left of -16.
        /// </summary>
        private static void ResetWindowToRightBottom(WeldalioWindow window)
        {
            var top = window.Owner.Top;
            var left = window.Owner.Left;
            if (window.Owner.WindowState == WindowState.Maximized)
            {
                var point = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
                var scale = OS.dpi_scale;
                var newpoint = new Point(point.X / scale, point.Y / scale);
                top = newpoint.Y - 16;
                left = newpoint.X - 16;
            }
            window.Top = top + (window.Owner.ActualHeight - window.Height);
            window.Left = left + window.Owner.ActualWidth - window.Width;
        }

        /// <summary>
        /// Returns State's own list, so changes made through it are saved with State when the
        /// window closes.
        /// </summary>
        public List<string> SelectedIndicators => State.SelectedIndicators;
    }
}
