/*
 * Reacts to notification codes from the host. A passport update installs a new GMS auth handler
 * and refreshes cookies, then announces the change. A favourite-tab change sends the passport to
 * DataCenter again. Any other code is only logged at debug level.
 */
using Weldalio.Core.Interfaces;
using Weldalio.ContextImpl;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.Util;
using System;
using Weldalio.Sdk.GMS.Auth;
using CSharpGMS;

namespace Product.Voyager
{
    internal class ApplicationNotifyAbiliity : INotifyAbility
    {
        public async void NotifyEventTriggeredAsync(INotifyEventArgs args)
        {
            // GMS passport 更新
            if (args.Code == NotifyEvents.PASSPORT_UPDATE)
            {
                var gmsAuthHandler = new CustomeAuth();
                GmsSharp.Instance.UpdateAuthInfo(gmsAuthHandler);
                Logger.Debug($"update the gms passport");

                // TriggerPassportChanged runs only after the cookie refresh completes. Because of
                // ConfigureAwait(false), that call may run off the caller's synchronization
                // context.
                await CookieManager.DoCookieAndSet().ConfigureAwait(false);

                UserInfo.GetInstance().TriggerPassportChanged();
            }
            else if (args.Code == NotifyEvents.NODIFY_EVENT_FAVOURITE_TAB_CHANGED)
            {
                await Weldalio.Sdk.NewProtocol.DataCenter.UpdatePassPort();
            }

            // Debug 用途，记录日志
            else
            {
                Logger.Debug($"NotifyEventTriggeredAsync:receive the code event:{args.Code}");
            }
        }
    }
}
