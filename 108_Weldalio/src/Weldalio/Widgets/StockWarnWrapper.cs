/*
 * Bridges the stock warning services to the table layer. The constructor looks up
 * IStockWarnManager from the context and forwards both its flashing and warn events to
 * WarnStateChanged, converting the image type; Dispose detaches them. Queries about warned
 * securities, bell type and unread results, and setting the current security, go to
 * WarnController.Instance, while OpenStockWarnWindow shows a new warning window.
 */
using System;
using Weldalio.Context.Misc;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.StockWarn;
using Weldalio.Table;
using ImageType = Weldalio.Table.ImageType;

namespace Weldalio.Widgets
{
    public class StockWarnWrapper : IStockWarnInterface, IDisposable
    {
        private readonly IStockWarnManager _warnManager;

        public event Action<Weldalio.Core.Security, ImageType> WarnStateChanged;

        public StockWarnWrapper()
        {
            // Null when there is no context or no registered manager; in that case no events are
            // hooked and WarnStateChanged never fires.
            _warnManager = WeldalioContextHelper.WeldalioContext?.GetInterface<IStockWarnManager>();
            if (_warnManager != null)
            {
                _warnManager.AlertFlashingTriggered += OnWarnManagerStateChanged;
                // Both manager events share one handler, so subscribers cannot tell a flashing
                // alert from a triggered warning.
                _warnManager.WarnTriggered += OnWarnManagerStateChanged;
            }
        }

        public void Dispose()
        {
            // Mirrors the constructor: with a null manager there is nothing to detach.
            if (_warnManager != null)
            {
                _warnManager.AlertFlashingTriggered -= OnWarnManagerStateChanged;
                _warnManager.WarnTriggered -= OnWarnManagerStateChanged;
            }
            GC.SuppressFinalize(this);
        }

        private void OnWarnManagerStateChanged(Weldalio.Core.Security security, Weldalio.Context.Misc.ImageType type)
        {
            // Copied to a local so that an unsubscribe between the null check and the loop cannot
            // cause a null call.
            var handler = WarnStateChanged;
            if (handler == null) return;
            // Each subscriber is called on its own, so one that throws is logged and the rest
            // still run; a plain multicast invoke would stop at the first exception.
            foreach (Action<Weldalio.Core.Security, ImageType> subscriber in handler.GetInvocationList())
            {
                try
                {
                    // Converts between the two ImageType enums by their underlying value.
                    subscriber(security, (ImageType)type);
                }
                catch (Exception ex)
                {
                    Logger.Error($"StockWarnWrapper.OnWarnManagerStateChanged subscriber failed: {ex.Message}", true);
                }
            }
        }

        public bool Contains(Weldalio.Core.Security security)
        {
            // True if the security is in either the local warn list or the cloud-added list.
            if (WarnController.Instance.SecurityList.Contains(security) || WarnController.Instance.CloudWarnAddSecurities.Contains(security))
            {
                return true;
            }
            return false;
        }

        public ImageType GetBellType(Weldalio.Core.Security security)
        {
            // Same numeric enum cast as in the event handler.
            return (ImageType)WarnController.Instance.GetBellType(security);
        }

        public bool IsHasAbleWarn(Weldalio.Core.Security code)
        {
            return WarnController.Instance.IsHasAbleWarn(code);
        }

        public bool NoReadListContains(Weldalio.Core.Security security)
        {
            if (WarnController.Instance.CloudWarnResultIsNotReadSecurities.Contains(security))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void OpenStockWarnWindow(Weldalio.Core.Security security, bool isCreate)
        {
            StockWarnWindow stkWarnWin;
            // With isCreate, the window opens on tab 0 with the security set. Otherwise the
            // controller picks the tab and the security is applied only when it is valid.
            if (isCreate)
            {
                WeldalioBratenor.Current.SendActionInPage(
                    24980,
                    BratenorInputDevice.None,
                    BratenorUserInput.None,
                    BratenorBurying.ClickSystemDefinedIcon,
                    new string[] { "股票预警", "右键" });
                stkWarnWin = new StockWarnWindow();
                stkWarnWin.Security = security;
                stkWarnWin.SelectedIndex = 0;
                // The controller's tab is switched to 0 as well, matching the window's
                // SelectedIndex.
                WarnController.Instance.ChangeTab(0);
            }
            else
            {
                WeldalioBratenor.Current.SendActionNew(25183, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "报价列表", "股票预警" });
                stkWarnWin = new StockWarnWindow();
                stkWarnWin.SelectedIndex = WarnController.Instance.GetInitShowTabType();
                // A null or bad security opens the window without one.
                if (!Weldalio.Core.Security.IsNullOrBad(security))
                {
                    stkWarnWin.Security = security;//打开窗口定位至预警历史股票界面
                }
            }
            // A new window is created and shown on every call.
            stkWarnWin.Show();
        }

        public void SetSecurity(Weldalio.Core.Security security)
        {
            WarnController.Instance.Security = security;
        }
    }
}
