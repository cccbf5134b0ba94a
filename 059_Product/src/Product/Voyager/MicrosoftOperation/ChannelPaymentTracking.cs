/*
 * Reports store-channel login and payment events to a remote tracking endpoint as a JSON POST.
 * TrackLoginBehaviorAsync is the gate for login: it goes on only when qsid equals Qsid.Current, no
 * marker file named after qsid exists in the user directory, and IsNewUser holds. It then writes
 * that marker and calls TrackPaymentDataAsync with behavior 1. TrackPaymentDataAsync builds the
 * payload from the context singleton, the current token and the comma-joined local IP and MAC
 * lists, then posts it with the official-site cookie.
 */
using Weldalio.ContextImpl;
using Weldalio.Core.Operations;
using Product.Voyager.Trade.TradeProtocol.TradeInterfaces;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Product.Voyager.MicrosoftOperation
{
    /// <summary>
    ///在微软应用商店分发时进行渠道追踪上报。
    /// </summary>
    public class ChannelPaymentTracking
    {
        private static readonly string ChannelPaymentTrackingUrl = @"https://tracking.example/adsMonitor/api/v1/client/pc/user/info";
        private static readonly string AppId = @"YOUR_APP_ID";

        /// <summary>
        /// 埋点：应用商店渠道登录行为追踪
        /// </summary>
        public static async Task TrackLoginBehaviorAsync(string deliveryPlatform, string qsid)
        {
            // 检查是否是新用户登录 - 通过本地文件标记
            string userDataDir = Weldalio.Util.Singleton<WeldalioContextImpl>.GetInstance().UserInfo.UserDirectory;
            // Once the marker file exists, every later call for the same qsid returns here, so the
            // login event is sent at most once per qsid per user directory while the file stays.
            if (Qsid.Current != qsid || File.Exists(Path.Combine(userDataDir, qsid)) || !IsNewUser)
            {
                return;
            }

            // The marker is written before the POST, so a report that fails is not re-sent on a
            // later call for this qsid; if the file helper interface is null, no marker is written
            // and the check above cannot stop a repeat.
            Weldalio.Util.Singleton<WeldalioContextImpl>.GetInstance().GetInterface<Weldalio.Context.Tools.IFileHelper>()?.Create(Path.Combine(userDataDir, qsid));

            await TrackPaymentDataAsync(deliveryPlatform, 1, qsid);
        }

        private static bool IsNewUser
        {
            get
            {
                // A regtime value that does not parse gives false, which makes the user count as
                // not new.
                if (DateTime.TryParse(Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary["regtime"], out var regTime))
                {
                    // Only calendar days are compared: any registration time on the same day as
                    // the server time counts as a new user.
                    return regTime.Date.Equals(Weldalio.Util.Singleton<WeldalioContextImpl>.GetInstance().DataAccessor.ContextProvider.ServerTime.Date);
                }

                return false;
            }
        }

        public static async Task TrackPaymentDataAsync(string deliveryPlatform, int behavior, string qsid)
        {
            // A qsid that is no longer current drops the report without sending anything.
            if (Qsid.Current != qsid)
            {
                return;
            }

            // IsNewUser is read again here for enroll_flag; a null UserInfo or AppInfo sends a
            // null user id or version.
            StringContent content = new StringContent(
                JsonSerializer.Serialize(new
                {
                    delivery_platform = deliveryPlatform,
                    behavior = behavior,
                    app_id = AppId,
                    jalsavan = Weldalio.Util.Singleton<WeldalioContextImpl>.GetInstance().UserInfo?.UserId,
                    platform = "windows",
                    version = Weldalio.Util.Singleton<WeldalioContextImpl>.GetInstance().AppInfo?.Version,
                    ip = GetAllIPAddresses(),
                    mac = GetAllMacAddresses(),
                    enroll_flag = IsNewUser ? 1 : 0,
                    guest_flag = Weldalio.Sdk.NewProtocol.CurrentToken.IsGuest ? 1 : 0
                }),
                Encoding.UTF8,
                @"application/json");

            await Weldalio.Core.Globals.HttpPostStringAsync(
                ChannelPaymentTrackingUrl,
                content,
                Weldalio.Sdk.CookieManager.GetOfficialSiteCookie());
        }

        /// <summary>
        /// 获取本机所有IP地址
        /// </summary>
        /// <returns></returns>
        public static string GetAllIPAddresses()
        {
            // 获取所有IPv4和IPv6地址
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(ip => ip.Address.AddressFamily == AddressFamily.InterNetwork ||
                            ip.Address.AddressFamily == AddressFamily.InterNetworkV6)
                .Select(ip => ip.Address.ToString().Split('%')[0]) // 去掉IPv6的作用域ID
                .ToArray();

            // Loopback addresses are not filtered out; if no address matches, an empty string is
            // sent.
            return string.Join(",", addresses);
        }

        /// <summary>
        /// 获取本机所有MAC地址
        /// </summary>
        /// <returns></returns>
        public static string GetAllMacAddresses()
        {
            // 获取所有网卡的MAC地址
            var macAddresses = NetworkInterface.GetAllNetworkInterfaces()
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .Where(mac => !string.IsNullOrEmpty(mac))
                .ToArray();

            // PhysicalAddress.ToString gives hex digits with no separators, and interfaces with an
            // empty address are skipped.
            return string.Join(",", macAddresses);
        }

    }
}
