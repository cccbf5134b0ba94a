/*
 * Tracks whether cloud warn sync can be used and remembers the cookie last written to the
 * configuration store. ConfigureCloud is the entry point: it checks the Enable_Cloud_Warn switch
 * and the cookie, pushes a changed cookie into ConfigurationManager, then marks the session
 * available. ReconfigureOn402 fetches a fresh cookie from CookieManager and reruns it. The static
 * members pass straight through to UGDManager.Instance services and the current token's user id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Domain.Shared.Const;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Application.Contracts.Service;

namespace Weldalio.Sdk.StockWarn.CloudSync
{
    public sealed class CloudSession
    {
        private string _cookie;
        private bool _available;
        public bool IsAvailable => _available;
        public event Action AvailabilityChanged;

        public void ConfigureCloud(string cookie)
        {
            // The switch is read with a default of true; when it is off, the session becomes
            // unavailable even with a valid cookie.
            if (!Helpers.GetSpecialConfig(Functions.Enable_Cloud_Warn, true)) { SetAvailable(false); return; }
            if (string.IsNullOrEmpty(cookie)) { SetAvailable(false); return; }

            // The settings file is written only for a new cookie, so repeated calls with the same
            // value skip it; availability is set to true either way.
            if (cookie != _cookie)
            {
                _cookie = cookie;
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "workspace", "appsettings.json");
                ConfigurationManager.Instance.Init(
                    new Dictionary<string, string> { { "warnCookie", cookie } }, false, dir);
            }
            SetAvailable(true);
        }

        // 402 path: re-resolve the cookie from the cookie manager.
        public void ReconfigureOn402()
        {
            var c = CookieManager.GetOfficialSiteCookie();
            if (string.IsNullOrEmpty(c)) { SetAvailable(false); return; }
            // Clearing the stored cookie makes ConfigureCloud re-initialise the configuration even
            // when the fresh cookie equals the old one.
            _cookie = null; // force re-init
            ConfigureCloud(c);
        }

        public static IStockWarnSettingApplicationService StockWarnService
            => Weldalio.UGD.DataProtocol.UGDManager.Instance.StockWarnService;
        public static IWarnPushApplicationService PushService
            => Weldalio.UGD.DataProtocol.UGDManager.Instance.PushService;
        public static IWarnTypeApplicationService TypeService
            => Weldalio.UGD.DataProtocol.UGDManager.Instance.TypeService;

        public static string UserId => NewProtocol.CurrentToken?.Info?.UserID;

        private void SetAvailable(bool value)
        {
            // AvailabilityChanged is raised only on a real transition, not on every call.
            if (_available == value) return;
            _available = value;
            AvailabilityChanged?.Invoke();
        }
    }
}
