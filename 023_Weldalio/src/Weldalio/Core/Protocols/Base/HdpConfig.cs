/*
 * Builds connection options for an HDP client: a "host:port" address, a license string made from
 * the auth token, and proxy settings from the current ProxyProvider. V4 licenses fill an
 * HdpLicense and serialize it with ToJson. V3 licenses serialize an AuthInfoModel to JSON. Both
 * stamp a freshly generated GUID as the device identifier, so each call yields a different
 * license. IsEnabled and ServerAddresses are process-wide static settings.
 */
using App.Text;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Operations;
using System;
 using System.Text.Encodings.Web;
using System.Text.Json;
using System.Runtime.CompilerServices;
using TalreVel;
using Weldalio.Core.Proxy;
using Action = System.Func<Weldalio.Core.Protocols.XApi.Protocol.Define.IActionBinaryPack, Weldalio.Core.Protocols.XApi.Protocol.Define.IActionResult<Weldalio.Core.Protocols.XApi.Protocol.Define.IRequestItemData>>;

namespace Weldalio.Core.Protocols.Base
{
    public static class HdpConfig
    {
        public static bool IsEnabled { get; set; }
        public static string ServerAddresses { get; set; }
        /// <summary>
        /// V4 is the default; any non-V4 version takes the V3 path. The address is joined as
        /// "host:port", so host "h" with port 9000 gives "h:9000".
        /// </summary>
        public static HdpClientOptions CreateClientOptions(IAuthToken authToken, string host, int port, HdpLicenseVersion version = HdpLicenseVersion.V4)
        {
            var licenseString = string.Empty;
            if (version == HdpLicenseVersion.V4)
            {
                HdpLicense license = ConvertAuthTokenToLicenseV4(authToken);
                licenseString = license.ToJson(HdpLicenseVersion.V4);
            }
            else
            {
                licenseString = ConvertAuthTokenToLicenseV3(authToken);
            }

            var option = new HdpClientOptions
            {
                ServerAddresses = $"{host}:{port}",
                License = licenseString
            };

            var proxyType=HdpProxyType.None;
            // The category is translated before the enabled flag is checked, so an unrecognised
            // category throws ArgumentOutOfRangeException even when no proxy is in use.
            switch (Weldalio.Core.Proxy.ProxyProvider.Current.Category)
            {
                case ProxyCategory.None:
                    proxyType = HdpProxyType.None;
                    break;
                case ProxyCategory.Http:
                    proxyType = HdpProxyType.Http;
                    break;
                case ProxyCategory.Socket4:
                    proxyType = HdpProxyType.Socket5;
                    break;
                case ProxyCategory.Socket5:
                    proxyType = HdpProxyType.Socket5;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ProxyCategory), Weldalio.Core.Proxy.ProxyProvider.Current.Category, null);
            }

            // Proxy settings are attached only when the provider is enabled and the category maps
            // to a real proxy type. The proxy's host and port come from ProxyProvider, not from
            // the arguments.
            if ((Weldalio.Core.Proxy.ProxyProvider.Current.ProxyEnabled) && (proxyType != HdpProxyType.None))
            {         
                Logger.Info($"ReconnectService Set Proxy Host={host}, Port={port}", true);
                option.Proxy = new HdpProxyConfig
                {
                    Host = Weldalio.Core.Proxy.ProxyProvider.Current.Host.HostName,
                    Port = Weldalio.Core.Proxy.ProxyProvider.Current.Host.Port,
                    Type = proxyType,
                };
            }
            return option;
        }

        /// <summary>
        /// Unlike the V4 path, this dereferences authToken and its passport without a null check,
        /// so both must be set. Absent passport entries leave version and source ID at their
        /// defaults.
        /// </summary>
        public static string ConvertAuthTokenToLicenseV3(IAuthToken authToken)
        {
            var passport = authToken.AuthPassport;
            passport.PassportValueDictionary.TryGetValue(StringTable.GetString716(), out var version);
            passport.PassportValueDictionary.TryGetValue(StringTable.GetString717(), out var sourceId);
            CSharpGMS.Business.Auth.AuthInfoModel authInfo = new CSharpGMS.Business.Auth.AuthInfoModel()
            {
                LoginInfo = new CSharpGMS.Business.Auth.LoginInfo
                {
                    Passport = passport.PassportValueString,
                    Signature = passport.Signature
                },
                DeviceInfo = GetDeviceInfo(passport),

                ClienInfo = new CSharpGMS.Business.Auth.ClienInfo()
                {
                    ClientVersion = version,
                    SourceID = sourceId                    
                }
            };
            // A new GUID per call, so two licenses built from the same token differ in UdID.
            authInfo.ClienInfo.UdID = Guid.NewGuid().ToString();

            // Allowing all Unicode ranges keeps non-ASCII passport text literal instead of
            // escaping it.
            var licenseInfo = JsonSerializer.Serialize(authInfo, new JsonSerializerOptions 
            {
                Encoder  = JavaScriptEncoder.Create(System.Text.Unicode.UnicodeRanges.All)
            }); ;
            return licenseInfo;
        }

        /// <summary>
        /// IMEI is read from the passport and must be a string or absent, because of the cast. The
        /// MAC address comes from the machine, and system name and version are fixed string-table
        /// entries.
        /// </summary>
        private static CSharpGMS.Business.Auth.DeviceInfo GetDeviceInfo(IAuthPassport passport)
        {
            passport.PassportValueDictionary.TryGetValue(StringTable.GetString718(), out var imei);
            CSharpGMS.Business.Auth.DeviceInfo deviceInfo = new CSharpGMS.Business.Auth.DeviceInfo()
            {
                Imei = (string)imei,
                MacAddress = Globals.GetMacAddress(),
                SystemVerison = StringTable.GetString719(),
                SystemName = StringTable.GetString720()
            };
            return deviceInfo;
        }

 
        /// <summary>
        /// A null token yields an empty license. A token without Info or passport still yields one,
        /// with empty strings for the session token, passport and signature.
        /// </summary>
        public static HdpLicense ConvertAuthTokenToLicenseV4(IAuthToken authToken)
        {
            if (authToken == null)
            {
                return new HdpLicense();
            }

            var passport = authToken.AuthPassport;
            var license = new HdpLicense();
            license.LoginInfo = new HdpLoginInfo
            {
                UserId = authToken.UserId,
                SessionToken = authToken.Info?.SessionID ?? string.Empty,
                Passport = passport?.PassportValueString ?? string.Empty,
                Signature = passport?.Signature ?? string.Empty,
                Charset = StringTable.GetString721(),
            };

            license.DeviceInfo = new HdpDeviceInfo
            {
                SysName = Environment.OSVersion.ToString(),
                SysVersion = Environment.OSVersion.VersionString,
                DeviceModel = StringTable.GetString722(),
            };

            // Client version is read from the executable, and Udid is a new GUID on every call.
            license.ClientInfo = new HdpClientInfo
            {
                ClientVersion = HealthReport.GetExeVersion(),
                ProgramId = StringTable.Text302(),
                SourceId = StringTable.Text104(),
                Udid =  Guid.NewGuid().ToString(),
            };

            return license;
        }
    }
}
