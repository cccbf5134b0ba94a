/*
 * Hosts one product widget per screen window and owns that window's settings objects, each created
 * on first read. Every settings getter builds its object once and sets its ConfigDirectoryName
 * from ProjectType.Current and ID; that assignment is what loads or creates the file, so ID must
 * be set before any getter runs. The constructor sets ID, using a fresh GUID when none is given.
 * Setting IsPrimary to true also makes the window Application.Current.MainWindow. Hotkeys are
 * exposed as delegate properties, and InvokeWindowBeforeClosing lets subscribers veto a close.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Interface.FuturePro;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Weldalio.Sdk.MultiScreen;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 多屏窗口
    /// </summary>
    public class LayoutWindow : WeldalioWindow, IHotKeyboardGlobal
    {
        /// <summary>
        /// Backing store for IsPrimary, default false. Values set through SetValue or a binding
        /// skip the CLR setter below, so only that setter updates MainWindow.
        /// </summary>
        public static readonly DependencyProperty IsPrimaryProperty =
            DependencyProperty.Register("IsPrimary", typeof(bool), typeof(LayoutWindow), new PropertyMetadata(false));

        #region "委托定义"
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// Built on first read. Route receives a function that returns PreviewKeyDownAction, not
        /// the delegate itself. Assigning the property replaces the cached dictionary outright.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= Weldalio.CompositeControl.HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        #endregion

        #region "属性"
        public bool IsPrimary
        {
            get { return (bool)GetValue(IsPrimaryProperty); }
            set
            {
                SetValue(IsPrimaryProperty, value);
                if (value)
                {
                    // Setting false leaves Application.Current.MainWindow as it is; only true
                    // changes it.
                    Application.Current.MainWindow = this;
                }
            }
        }

        /// <summary>
        /// Last path segment of every settings folder for this window. Reusing an ID reopens that
        /// window's saved files.
        /// </summary>
        public string ID { get; set; }

        #endregion

        #region 成员变量
        private MultiScreenWindowConfig _windowConfig;
        private FuturePageLayoutManager _futurePageLayoutManagerInstance;
        private IIndexConfig _bottomIndexConfigInstance;
        private ChartDeputyConfig _chartDeputyConfigInstance;
        private MutilPeriodConfig _mutilPeriodConfigInstance;
        private DiyLayoutConfig _layoutConfigInstance;
        private QuotationPageConfig _quotationPageConfig;

        public event CancelEventHandler WindowBeforeClosing;

        /// <summary>
        /// 非负屏幕的顶层窗体存储的配置对象
        /// </summary>
        public MultiScreenWindowConfig WindowConfig
        {
            get
            {
                if (_windowConfig == null)
                {
                    // Example: with ID "a1" the folder is "<project>/a1". The object is usable
                    // only after ConfigDirectoryName is assigned, since that assignment loads or
                    // creates its XML document.
                    _windowConfig = new MultiScreenWindowConfig();
                    var configDirectory = ProjectType.Current + "/" + ID;
                    _windowConfig.ConfigDirectoryName = configDirectory;
                }

                return _windowConfig;
            }
        }

        /// <summary>
        /// 非负屏幕的顶层窗体存储的配置对象
        /// </summary>
        public FuturePageLayoutManager FuturePageLayoutManagerInstance
        {
            get
            {
                if (_futurePageLayoutManagerInstance == null)
                {
                    _futurePageLayoutManagerInstance = new FuturePageLayoutManager();
                    var configDirectory = ProjectType.Current + "/" + ID;
                    _futurePageLayoutManagerInstance.ConfigDirectoryName = configDirectory;
                }

                return _futurePageLayoutManagerInstance;
            }
        }

        /// <summary>
        /// Held through the IIndexConfig interface; its folder is set through its IMSConfig view on
        /// the next lines.
        /// </summary>
        public IIndexConfig BottomIndexConfigInstance
        {
            get
            {
                if (_bottomIndexConfigInstance == null)
                {
                    _bottomIndexConfigInstance = new BottomIndexConfig();
                    var configDirectory = ProjectType.Current + "/" + ID;
                    (_bottomIndexConfigInstance as IMSConfig).ConfigDirectoryName = configDirectory;
                }

                return _bottomIndexConfigInstance;
            }
        }
        /// <summary>
        /// 副图
        /// </summary>
        public ChartDeputyConfig ChartDeputyConfigInstance
        {
            get
            {
                if (_chartDeputyConfigInstance == null)
                {
                    _chartDeputyConfigInstance = new ChartDeputyConfig();
                    var configDirectory = ProjectType.Current + "/" + ID;
                    _chartDeputyConfigInstance.ConfigDirectoryName = configDirectory;
                }

                return _chartDeputyConfigInstance;
            }
        }
        /// <summary>
        /// 多周期
        /// </summary>
        public MutilPeriodConfig MutilPeriodConfigInstance
        {
            get
            {
                if (_mutilPeriodConfigInstance == null)
                {
                    _mutilPeriodConfigInstance = new MutilPeriodConfig();
                    var configDirectory = ProjectType.Current + "/" + ID;
                    _mutilPeriodConfigInstance.ConfigDirectoryName = configDirectory;
                }

                return _mutilPeriodConfigInstance;
            }
        }

        /// <summary>
        /// 自定义布局
        /// </summary>
        public DiyLayoutConfig LayoutConfigInstance
        {
            get
            {
                if (_layoutConfigInstance == null)
                {
                    // Custom layouts get a DiyLayouts subfolder, "<project>/<ID>/DiyLayouts",
                    // apart from the other settings, which share the window folder.
                    _layoutConfigInstance = new DiyLayoutConfig();
                    var configDirectory =
                        ProjectType.Current + "/" + ID + "/DiyLayouts";
                    _layoutConfigInstance.ConfigDirectoryName = configDirectory;
                }

                return _layoutConfigInstance;
            }
        }

        /// <summary>
        /// 行情页
        /// </summary>
        public QuotationPageConfig QuotationPageConfig
        {
            get
            {
                if (_quotationPageConfig == null)
                {
                    _quotationPageConfig = new QuotationPageConfig();
                    // Shares the folder of WindowConfig without clashing, because this class
                    // writes QuotationPageConfig.xml and that one writes
                    // MultiScreenWindowConfig.xml.
                    var configDirectory = ProjectType.Current + "/" + ID;
                    _quotationPageConfig.ConfigDirectoryName = configDirectory;
                }

                return _quotationPageConfig;
            }
        }

        /// <summary>
        /// 期权页 (the option page's boards keep their settings under its directory)
        /// </summary>
        public OptionPage.MultiOptionPageConfig OptionPageConfigInstance
        {
            get
            {
                if (_optionPageConfig == null)
                {
                    _optionPageConfig = new OptionPage.MultiOptionPageConfig();
                    // Same "<project>/<ID>" folder as the other per-window settings objects.
                    _optionPageConfig.ConfigDirectoryName = ProjectType.Current + "/" + ID;
                }

                return _optionPageConfig;
            }
        }
        private OptionPage.MultiOptionPageConfig _optionPageConfig;
        #endregion

        #region "构造方法"
        /// <summary>
        /// Internal, so outside callers go through LayoutWindowManager.MakeLayoutWindow, which also
        /// registers the window in the shared list.
        /// </summary>
        internal LayoutWindow(string id = null)
            : base(true, false)
        {
            // A derived window does not pick up the implicit style of its base type, so the
            // WeldalioWindow style is applied here by resource key.
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
            // A null id becomes a new hyphenated GUID ("D" format, 36 characters), so every new
            // window gets its own settings folder.
            ID = id == null ? Guid.NewGuid().ToString("D") : id;
        }
        #endregion

        #region 公有方法

        /// <summary>
        /// When debug logging is on, times the base arrange on the shared benchmark stopwatch and
        /// logs the cost; otherwise it simply delegates to the base.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (LogHelper.Quote.EnableDebugLog)
            {
                // A stopped stopwatch is started before the first read, so the cost is measured.
                if (!BenchMarkManager.Current.PerformanceStopwatch.IsRunning)
                {
                    BenchMarkManager.Current.PerformanceStopwatch.Start();
                }

                var time1 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                var result = base.ArrangeOverride(finalSize);
                var time2 = BenchMarkManager.Current.PerformanceStopwatch.ElapsedMilliseconds;
                // Whole milliseconds from two reads. For example, 1200 and 1215 give 15; an
                // arrange shorter than 1 ms usually logs 0.
                var cost = time2 - time1;
                LogHelper.Quote.PerformanceLog($"WeldalioWindow ArrangeCost:{cost}ms");
                return result;
            }
            else
            {
                return base.ArrangeOverride(finalSize);
            }
        }

        /// <summary>
        /// 该窗体中包含的单品对象
        /// </summary>
        public ProductWidget MainWidget { get; set; }

        /// <summary>
        /// All handlers share one CancelEventArgs, so the last handler to write Cancel decides the
        /// result. With no subscribers this returns false.
        /// </summary>
        public bool InvokeWindowBeforeClosing()
        {
            var eArgs = new CancelEventArgs();
            WindowBeforeClosing?.Invoke(this, eArgs);
            return eArgs.Cancel;
        }
        #endregion
    }
}
