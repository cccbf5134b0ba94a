/*
 * Holds a user's authentication state, made up of passport, session and public key, and builds the
 * binary authorization package sent with requests. The package is a request-ID part followed by a
 * 2-byte length and a GBK-encoded INI-style header block. The request-ID part is a GBK head field,
 * a 2-byte length and the GUID bytes. GetAuthPackBytes builds the package on the first call and
 * returns the cached array after that. ClearAuthBytes must be called after the passport, session
 * or version inputs change, or the stale package keeps being sent. UserId and IsGuest are worked
 * out on each read from the passport dictionary and the session.
 */
using Syleren.Identity.Client.Application.Contracts.Request;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Text.Unicode;
using System;
using System.Text.Json;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.DataModel;
using Weldalio.Core.Internals;
using Weldalio.Core.Protocols;
using Weldalio.Core.Operations;

namespace Weldalio.Core.Auth.V1
{
    public class AuthTokenV1 : IAuthToken
    {
        /// <summary>
        /// 分支编码
        /// </summary>
        public string BranchID { get; set; }

        public string ProductValue { get; set; } = StringTable.GetString554();

        /// <summary>
        /// 认证公钥
        /// </summary>
        public IAuthPublicKey AuthPublicKey { get; set; }

        /// <summary>
        /// 会话数据
        /// </summary>
        public IAuthSession Info { get; set; }

        /// <summary>
        /// 身份标识
        /// </summary>
        public IAuthPassport AuthPassport { get; set; }

        public string UserId
        {
            get
            {

                // AuthPassport must be set, or this throws NullReferenceException. A missing key
                // gives an empty string, not null.
                if (AuthPassport.PassportValueDictionary.ContainsKey(StringTable.GetString537()))
                {
                    return AuthPassport.PassportValueDictionary[StringTable.GetString537()];
                }
                return string.Empty;
            }
        }
        public virtual bool IsGuest
        {
            get
            {
                // A token with no session counts as a guest. Otherwise the guest check is a
                // case-sensitive prefix test on Info.Account, which must not be null.
                if (Info == null)
                    return true;
                return Info.Account.StartsWith(StringTable.GetString542());
            }
        }
        public void ClearAuthBytes()
        {
            Auth_Package_Bytes = null;
        }
        byte[] Auth_Package_Bytes = null;
        /// <summary>
        /// The user_token argument is read only when the cache is empty. Later calls return the
        /// cached bytes whatever token is passed.
        /// </summary>
        public byte[] GetAuthPackBytes(IAuthToken user_token)
        {
            if (Auth_Package_Bytes == null)
            {
                Auth_Package_Bytes = Build_AuthPackageBytes(user_token);
            }
            return Auth_Package_Bytes;
        }
        byte[] Build_AuthPackageBytes(IAuthToken user_token)
        {
            // request_len_gbk 目前指的是guid_value长度

            byte[] requestHeadFieldBytes = WeldalioHelper.GbkEncoding.GetBytes(StringTable.GetString543());
            byte[] requestGuidBytes = WeldalioHelper.GbkEncoding.GetBytes(StringTable.GetString544());

            // The length is stored as one low byte and a zero high byte, so it can represent GUID
            // encodings of up to 255 bytes. For example, a 36-byte GUID gives {36, 0}.
            byte[] requestLenBytes = new byte[2] { (byte)requestGuidBytes.Length, 0 };
            byte[] requestIDPart = WeldalioHelper.CombineBytes(requestHeadFieldBytes, requestLenBytes, requestGuidBytes);

            string reqStr = WeldalioHelper.GbkEncoding.GetString(requestIDPart);

            // 最后一层 base64 以传递乱码
            string passport64 = AuthPassport.MakePassport64Value();
            //Macaddress
            string mac = Weldalio.Core.Globals.GetMacAddress();
            byte[] mac_source = WeldalioHelper.GbkEncoding.GetBytes(mac);
            string macbase64 = Convert.ToBase64String(mac_source);
            // UserID is taken from the user_token argument, not from this instance's Info. The MAC
            // address is GBK-encoded and then Base64-encoded so that it travels as plain ASCII.
            var header_field_dict = new Dictionary<string, string>
            {
                {StringTable.GetString545(),StringTable.GetString546() },
                {StringTable.GetString547(),ProductValue + HealthReport.GetExeVersion() },
                {StringTable.GetString548(),user_token.Info.UserID },
                {StringTable.GetString549(),StringTable.GetString544()},
                {StringTable.GetString550(),Qsid.Current },
                {StringTable.GetString551(),passport64 },
                {StringTable.GetString552(), StringTable.Text133() },
                {StringTable.GetString553(),macbase64 },
            };
            var headerStr = WeldalioHelper.DictionaryToIniString(header_field_dict, StringTable.Text51());
            // This drops the last character of the INI text, so headerStr must not be empty here,
            // or Remove(-1) throws ArgumentOutOfRangeException.
            headerStr = headerStr.Remove(headerStr.Length - 1);

            byte[] headerBytes = WeldalioHelper.GbkEncoding.GetBytes(headerStr);
            // The length is cast to ushort and written low byte first. For example, 300 bytes is
            // 0x012C, which gives {0x2C, 0x01}. Headers longer than 65535 bytes would wrap around.
            ushort headerLengthValue = (ushort)headerBytes.Length;
            byte headerLengthValueHigh = (byte)(headerLengthValue >> 8);
            byte headerLengthValueLow = (byte)(headerLengthValue & 0xff);
            byte[] headerLengthBytes = { headerLengthValueLow, headerLengthValueHigh };
            // The final layout is the request-ID part, then the header length, then the header
            // bytes.
            byte[] headerPart = WeldalioHelper.CombineBytes(requestIDPart, headerLengthBytes, headerBytes);
            string kyze = WeldalioHelper.GbkEncoding.GetString(headerPart);
            return headerPart;
        }
    }
}
