/*
 * Supplies the GMS library with authentication data gathered once, at construction. This covers
 * the current passport string and signature, and device details: the passport imei, the MAC
 * address, and the OS version and name. It also includes client info, namely the version and
 * source ID read from the passport dictionary.
 */
using CSharpGMS.Business.Auth;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Microsoft.VisualBasic.Devices;
using ComputerInfo = Microsoft.VisualBasic.Devices.ComputerInfo;
using DeviceInfo = CSharpGMS.Business.Auth.DeviceInfo;

namespace Weldalio.Sdk.GMS.Auth
{
    public class CustomeAuth : IAuthHandler
    {
        public CustomeAuth()
        {
            Init();
        }

        /// <summary>
        /// Fills AuthInfo in a single pass; nothing refreshes it if the current token changes
        /// later.
        /// </summary>
        private void Init()
        {
            AuthInfo = new AuthInfoModel();
            AuthInfo.LoginInfo = GetAuthLoginInfo();

            AuthInfo.DeviceInfo = GetDeviceInfo();

            AuthInfo.ClienInfo = GetClientInfo();
        }


        /// <summary>
        /// S2C上下文里面添加，CastUI的相关参数
        /// 用来给服务器区分数据
        /// M_qs：券商ID，
        /// ver：版本号,
        /// </summary>
        private ClienInfo GetClientInfo()
        {
            return new ClienInfo()
            {
                ClientVersion = GetPassportValue("ver"),
                SourceID = GetPassportValue("M_qs")
            };
        }
        private static LoginInfo GetAuthLoginInfo()
        {
            return new LoginInfo()
            {
                Passport = NewProtocol.CurrentToken.AuthPassport.PassportValueString,
                Signature = NewProtocol.CurrentToken.AuthPassport.Signature
            };
        }
        private static DeviceInfo GetDeviceInfo()
        {
            ComputerInfo computerInfo = new ComputerInfo();
            return new DeviceInfo()
            {
                Imei = GetPassportValue("imei"),
                MacAddress = Globals.GetMacAddress(),
                SystemVerison = computerInfo.OSVersion,
                SystemName = computerInfo.OSFullName,
            };
        }
        /// <summary>
        /// A missing key is only logged. Out parameters are always assigned by the callee, so on a
        /// miss the result is whatever TryGetValue leaves (null for a standard Dictionary), not the
        /// string.Empty initializer.
        /// </summary>
        private static string GetPassportValue(string Key)
        {
            var value = string.Empty;
            if (!NewProtocol.CurrentToken.AuthPassport.PassportValueDictionary.TryGetValue(Key, out value))
            {
                Logger.Info($"passport miss Key:{Key}");
            }
            return value;
        }
        public AuthInfoModel AuthInfo { get; set; }
    }
}
