/*
 * A bell icon control for stock alerts. BellImageType picks one of four display states, and each
 * state sets the drawing, the control's visibility, the flash timer and IsShowWarning together.
 * For a Normal bell, setting security, or a ResultTriggered notification after
 * RegisteredResultTriggered, passes the control to Warn.GetBelltype. A TitleBar bell shows the
 * disabled drawing as soon as its type is set. The 800 ms DispatcherTimer flashes the bell by
 * toggling the inner image's visibility, and a left-button press routes the click to the
 * stock_warn module and opens the alert result dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Jalsavan.Sdk;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Api.Quotes;

using System.Windows.Markup;
using System.Windows.Threading;
using Weldalio.UI.Controls;
using System.Windows.Controls.Primitives;
using System.Linq.Expressions;
using Flight.Sdk;
using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Bratenor;

namespace Weldalio.CompositeControl
{
    #region 预警铃铛类型
    /// <summary>
    /// Able is 0, so default(ImageType) is Able rather than None; the _type field below is set to
    /// None explicitly.
    /// </summary>
    public enum ImageType
    {
        None = 1, Flashing = 2, Able = 0, DisAble = 3
    }
    #endregion 预警铃铛类型
    #region 预警铃铛事件
    public delegate void FlashingEventHandler(object sender, AlertEventArgs args);
    /// <summary>
    /// Pairs a security with a bell state; both fields are readonly and are set only in this
    /// constructor.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public readonly Security security;
        public readonly ImageType type;
        public AlertEventArgs(Security sec,ImageType type)
        {
            security = sec;
            this.type = type;
        }
    }
    #endregion 预警铃铛事件
    #region 预警铃铛类
    public class AnimatableBell : UserControl
    {
        #region field

        public FlashingEventHandler FlashingEvent; 
        /// <summary>
        /// Ticks every 800 ms while flashing; Able, Disable and Clear stop it, so only
        /// StartFlashing leaves it running.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        string AbleKey = "DrawingGroup.AlertAble";
        string DisAbleKey = "DrawingGroup.AlertDisAble";
  
        /// <summary>
        /// Fixed 16x16 image hosted as the control's content; flashing toggles this image's
        /// visibility, not the control's.
        /// </summary>
        Image WarnImage = new Image
        {
            Width = 16,
            Height = 16,

        }
        ;
	    /// <summary>
        /// 表示此预警铃铛图标控件是否处于显示状态
	    /// </summary>
        bool _isShowWarning = false;
	    Security _security=Security.BadSecurity;

        AlertType _BellType = AlertType.Normal;

        ImageType _type=ImageType.None;

        /// <summary>
        /// Key of the drawing last applied; Clear resets it to empty but leaves WarnImage.Source as
        /// it was.
        /// </summary>
        string DrawingImageKey = string.Empty;
        /// <summary>
        /// Backing delegate for WarningShowChanged, raised only from the IsShowWarning setter.
        /// </summary>
        private event Action<bool> _warningShowChanged;
        #endregion field

        #region 公开变量
        //预警铃铛来源
        public string FromPage { get; set; } = string.Empty;
        //预警铃铛不同使用场景
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;

                // Only a Normal bell is refreshed when the security changes; for a TitleBar bell
                // the value is stored without calling Warn.GetBelltype, so the order in which
                // BellType and security are set matters.
                if (BellType.Equals(AlertType.Normal))
                    Warn.GetBelltype(this,value);
            }
        }
        public ImageType BellImageType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                // Flashing maps to StartFlashing, Able to Able and DisAble to Disable; None and
                // any other value go to Clear.
                if (value == ImageType.Flashing)
                    StartFlashing();
                else if (value == ImageType.Able)
                    Able();

                else if (value == ImageType.DisAble)
                    Disable();
                else
                    Clear();
            }
        }

        public AlertType BellType
        {
            get { return _BellType; }
            set
            {
                // Switching to TitleBar shows the control at once with the disabled drawing; other
                // types only store the value and leave the current image untouched.
                if (value.Equals(AlertType.TitleBar))
                {
                    this.Visibility = Visibility.Visible;
                    DrawingImageKey = DisAbleKey;
                    WarnImage.Source = Theme.Drawings[DrawingImageKey] as ImageSource;
                }
                _BellType = value;
            }
        }

        /// <summary>
        /// 表示此预警铃铛图标控件是否处于显示状态
        /// </summary>
        public bool IsShowWarning        
        {
            get
            {
                return _isShowWarning;
            }

            set
            {
                // Repeated assignments of the same value are ignored, so Able followed by Disable
                // raises the event once (false to true), not twice.
                if (_isShowWarning == value)
                    return;

                _isShowWarning = value;

                _warningShowChanged?.Invoke(value);
            }
        }

        public event Action<bool> WarningShowChanged
        {
            add
            {
                _warningShowChanged += value;
            }
            remove
            {
                _warningShowChanged -= value;
            }
        }
        #endregion 公开变量

        #region 公开函数
        public AnimatableBell()
        {
            // Each tick flips the image, so one full on-off cycle takes 1.6 s.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 800);
            timer.Tick += new EventHandler(HandlerFlashTick);
            // Starts Hidden, which keeps its layout slot; Clear later uses Collapsed, which gives
            // the slot up.
            this.Visibility = Visibility.Hidden;
            this.PreviewMouseLeftButtonDown += hi;
            this.Background = System.Windows.Media.Brushes.Transparent;
            this.Content = WarnImage;
        }

        public void RegisteredResultTriggered()
        {
            // Subscribes to the shared Warn.ResultTriggered. Pair it with
            // UnRegisteredResultTriggered: delegate removal matches on target and method, so the
            // new instance created there removes the one added here.
            Warn.ResultTriggered += new AlertResultTriggerHandler(Do_ResultTriggered);
        }
        public void UnRegisteredResultTriggered()
        {
            Warn.ResultTriggered -= new AlertResultTriggerHandler(Do_ResultTriggered);
        }
        public void Do_ResultTriggered(object sender, AlertEventArgs e)
        {
            // Re-evaluates the bell for the current security whatever BellType is, unlike the
            // security setter.
            Warn.GetBelltype(this, security);
        }

        #endregion

        #region 私有函数
        private void HandlerFlashTick(object sender, EventArgs e)
        {
            // IsVisible reports the image's effective visibility, so the toggle reads the
            // displayed state and sets the local one.
            if (WarnImage.IsVisible)
            {
                WarnImage.Visibility = Visibility.Hidden;
            }
            else
            {
                WarnImage.Visibility = Visibility.Visible;
            }
            
        }
        private void StartFlashing()
        {
            // The image keeps its current visibility until the first tick, one 800 ms interval
            // later.
            timer.Start();
            this.Visibility = Visibility.Visible; 
            IsShowWarning = true;
            
            DrawingImageKey = AbleKey;
            WarnImage.Source = Theme.Drawings[DrawingImageKey] as ImageSource;
        }

        private void Able()
        {
            timer.Stop();
            DrawingImageKey = AbleKey;
            WarnImage.Source = Theme.Drawings[DrawingImageKey] as ImageSource;
            this.Visibility = Visibility.Visible;  

            WarnImage.Visibility = Visibility.Visible;        //解决开始关闭，再开启闪烁时， 图标状态不一致问题
            IsShowWarning = true;
        }

        private void Disable()
        {
            timer.Stop();
            DrawingImageKey = DisAbleKey;
            WarnImage.Source = Theme.Drawings[DrawingImageKey] as ImageSource;
            this.Visibility = Visibility.Visible;
            // Set explicitly because stopping the timer mid-cycle can leave the image hidden from
            // the last tick.
            WarnImage.Visibility = Visibility.Visible;
            IsShowWarning = true;
        }
        public void Clear()
        {
            // Only the control collapses; WarnImage keeps its source and visibility, which Able
            // and Disable reset the next time the bell is shown.
            DrawingImageKey = "";
            timer.Stop();
            this.Visibility = Visibility.Collapsed;
            IsShowWarning = false;
        }
        #endregion
        #region DP
        static void GetBellSource(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region 操作
        void hi(object sender, MouseButtonEventArgs e)
        {
            AnimatableBell Do_sender = sender as AnimatableBell;
            string Keyname9 = "预警标志";
            string Value9 = "股票预警";

            // Sets the stock_warn module path from the clicked bell's FromPage before that
            // module's page is queried.
            BratenorControl.set_cur_module_path("stock_warn", 0, Do_sender.FromPage);
            if (BratenorControl.Is_Module_In_Current_Page("stock_warn", PageNames.FavouritesPage))     //获取当前是自选股页面
            {
                // The action with the alert flag pair is sent only when stock_warn is on the
                // favourites page; the result dialog below opens in every case.
                BratenorControl.SendActionByModulePath(24837, "stock_warn", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, new string[] { Keyname9, Value9 });
            }
            // The dialog is owned by the window that hosts this bell.
            StockWarn.GetInstance.ResultDialog(Weldalio.Sdk.ModuleModel.WidgetExtension.GetOwnerWindow(this));
        }
        #endregion
    }
    #endregion 预警铃铛类
}
