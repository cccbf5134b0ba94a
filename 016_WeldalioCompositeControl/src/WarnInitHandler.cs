/*
 * Listens for local and cloud warning triggers and turns each one into UI reactions. Initialize
 * attaches the handlers. Each handler queues its work on the application dispatcher with
 * InvokeAsync, which returns without waiting. The cloud path reads the ForbiddenWarn setting and
 * the cloud notify settings to choose a resident window, a temporary tip and a sound. The local
 * path uses the warning's own WarnModedic flags instead.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.Warn;
using Weldalio.UI.StandardWindows;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using System.Windows;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    public class WarnInitHandler
    {
        public static void Initialize()
        {
            // The value string passed with local triggers is not forwarded; only warnData reaches
            // the handler.
            WarnManager.LocalWarnTriggered += WarnTriggered;
            WarnManager.CloudTriggered += WarnManager_CloudTriggered;
        }

        private static void WarnManager_CloudTriggered(CloudTriggerArg arg)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                HandleCloudWarnTriggered(arg);
            });
        }

        private static void WarnTriggered(WarnDataModel warnData, string value)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                HandleLocalWarnTriggered(warnData);
            });
        }

        /// <summary>
        /// 处理云端预警
        /// </summary>
        private static void HandleCloudWarnTriggered(CloudTriggerArg arg)
        {
            var configureValue = SmallWindowConfig.Instance.GetValue(ConfigureKeys.ForbiddenWarn);
            // For cloud warnings, a minimized main window with ForbiddenWarn parsed as true
            // suppresses everything, including the sound. This differs from the local path, where
            // the sound still plays. When the window is not minimized, the setting is never read.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized && bool.TryParse(configureValue, out var result) && result) {
                return;
            }
            var notifyType = CloudWarnSettingManager.Instance.GetConfig();
            // The three notify flags are independent and are checked in order: resident window,
            // temporary tip, then sound. Any combination may run.
            if (notifyType.TriggerNotifyType.Resident)
            {
                // Up maps to UpTrigger; every other trigger type maps to DoownTrigger.
                var warnType = arg.TriggerType == CloudTriggerType.Up ? CloudWarnType.UpTrigger: CloudWarnType.DoownTrigger;
                AppService.GetService<IWarnManagerService>()!.ShowWarnWindow(new OpenWarnWindowArg
                {
                    SelectedPage = WarnPage.SetWarn,
                    SelectedTab = WarnTab.LocalTrigger,
                    FromType = WarnFromType.LocalRecord,
                    CloudWarnType = warnType
                });
            }

            if (notifyType.TriggerNotifyType.Temporary)
            {
                ShowTemporaryWindow(arg);
            }


            if (notifyType.TriggerNotifyType.Sound)
            {
                WarnHelper.PlaySound();
            }
        }

        private static void ShowTemporaryWindow(CloudTriggerArg arg)
        {
            // The tip closes by itself, and Show does not block.
            var viewModel = new MessageTipWindowViewModel()
            {
                Title = arg.Title,
                ContentPart1 = arg.Message,
                IsAutoClose = true
            };
            new MessageTipWindow(MessageTipWindowType.WarnTrigger, viewModel).Show();
        }

        /// <summary>
        /// 处理本地预警，预警方式中包含了“弹出预警记录”这个选项时弹出预警记录
        /// </summary>
        private static void HandleLocalWarnTriggered(WarnDataModel data)
        {
            // When minimized, a ForbiddenWarn value that does not parse is treated as false. If it
            // parses as true, the record window is skipped but the sound still
            // plays.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                //判断是否禁止预警
                var configureValue = SmallWindowConfig.Instance.GetValue(ConfigureKeys.ForbiddenWarn);
                // A failed parse leaves result false, so the warning is not suppressed.
                bool.TryParse(configureValue, out var result);
                if (!result)
                {
                    if (data.WarnModedic[WarnMode.Record])
                    {
                        AppService.GetService<IWarnManagerService>()!.ShowWarnWindow(new OpenWarnWindowArg
                        {
                            SelectedPage = WarnPage.Record,
                            SelectedTab = WarnTab.LocalTrigger,
                            FromType = WarnFromType.LocalRecord
                        });
                    }
                }
            }
            else
            {
                // When the main window is not minimized, ForbiddenWarn is not consulted.
                if (data.WarnModedic[WarnMode.Record])
                {
                    AppService.GetService<IWarnManagerService>()!.ShowWarnWindow(new OpenWarnWindowArg
                    {
                        SelectedPage = WarnPage.Record,
                        SelectedTab = WarnTab.LocalTrigger,
                        FromType = WarnFromType.LocalRecord
                    });
                }
            }

            // Sound does not depend on the record window and is reached on every path.
            if (data.WarnModedic[WarnMode.Sound])
            {
                WarnHelper.PlaySound();
            }
        }
    }
}
