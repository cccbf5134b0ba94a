using Weldalio.Core.Operations;
#if !WITHOUT_WINUI
using Weldalio.LayoutManager;
#endif
using Weldalio.Sdk;
using Weldalio.Sdk.Sylelia;
using Microsoft.Win32;
using System;
using System.Windows;
using Product.Voyager.MicrosoftOperation;
using Weldalio.Sdk.ApmReport;

namespace Product.Voyager.InitOperation
{
    using PerformanceMonitor = Weldalio.Sdk.ApmReport.PerformanceMonitor;

    /// <summary>
    /// 统一注入类
    /// </summary>
    public class InitOperation
    {
        /// <summary>
        /// 统一注入方法
        /// </summary>
        /// <param name="args"></param>
        public static async void Init(string[] args)
        {
            bool validation = QSID.QSID.MicrosoftPackage != Qsid.Current ? true : await MicrosoftOperation.MicrosoftOperation.Validate();
            if (validation)
            {
                LauncherManager.Init(args);
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    //性能监控
                    PerformanceMonitor.Initialize();
                }));
            }
        }
    }
}
