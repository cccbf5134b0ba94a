using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// More of the protocol helpers: the time stamps of replies and
    /// pushes in a security's time zone (through 055's TimeConvertHelper, whose stamps count from
    /// 1970-01-01 08:00, the servers' zone), the INI and key=value texts of the login and request
    /// packs, struct bytes, RSA and Base64 for the auth packs, and the client's own facts.
    /// </summary>
    public static partial class WeldalioHelper
    {
        private static readonly DateTime ServerEpoch = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

        /// <summary>The quote fields of a field list (the ones a quote request or subscription takes), in order.</summary>
        public static List<QuoteField> ConverListFiled(this IEnumerable<Field> fields) => fields.OfType<QuoteField>().ToList();

        /// <summary>
        /// A server time stamp (seconds) as the time in the zone timeZone (seconds west of UTC, as
        /// ConvertTimeArg counts) with or without daylight saving.
        /// </summary>
        public static DateTime ToDateTime(long timeStamp, int timeZone, bool dayLight) =>
            TimeConvertHelper.UnixTimeStampToOtherDateTime(new ConvertTimeArg
            {
                TimeStamp = timeStamp,
                TimeZoneConvert = timeZone,
                IsDayLightConvert = dayLight
            });

        /// <summary>
        /// The inverse of ToDateTime: a time in the zone timeZone as a server time stamp.
        /// </summary>
        public static long ToTimeStamp(this DateTime time, int timeZone, bool dayLight)
        {
            var serverTime = TimeConvertHelper.DateTimeToOtherDateTime(new ConvertTimeArg
            {
                Time = time,
                TimeZone = timeZone,
                IsDayLight = dayLight
            });
            return (long)(DateTime.SpecifyKind(serverTime, DateTimeKind.Utc) - ServerEpoch).TotalSeconds;
        }

        /// <summary>
        /// A pushed time stamp (arg.TimeStamp, in the zone arg.TimeZone) as the time in arg's target zone.
        /// </summary>
        public static DateTime PushTimeStampToDateTime(this ConvertTimeArg arg) => TimeConvertHelper.UnixTimeStampToOtherDateTime(arg);

        public static DateTime TimeToOtherDateTime(ConvertTimeArg arg) => TimeConvertHelper.TimeToOtherDateTime(arg);

        public static DateTime DateTimeToOtherDateTime(ConvertTimeArg arg) => TimeConvertHelper.DateTimeToOtherDateTime(arg);

        /// <summary>
        /// The text of an HTML fragment: tags dropped, entities decoded, blanks trimmed.
        /// </summary>
        public static string GetPlainHtmlValue(string html) =>
            string.IsNullOrEmpty(html) ? html : WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", string.Empty)).Trim();

        /// <summary>
        /// The zero-terminated text at pointer, read in encoding, at most maxLength bytes.
        /// </summary>
        public static unsafe string GetStringFromBytePointer(byte* pointer, Encoding encoding, int maxLength = int.MaxValue)
        {
            var length = 0;
            while (length < maxLength && pointer[length] != 0)
            {
                length++;
            }
            return encoding.GetString(pointer, length);
        }

        /// <summary>
        /// A version text as a request parameter carries it: its GBK bytes in the client's Base64, so
        /// that the request's separators cannot occur in it.
        /// </summary>
        public static string EncodeClientVersion(string version) => GarvitiaBase64Encode(GbkEncoding.GetBytes(version ?? string.Empty));

        /// <summary>
        /// The client's own Base64 variant (Weldalio.Util.GarvitiaBase64, through the native coder).
        /// </summary>
        public static string GarvitiaBase64Encode(byte[] bytes) => Weldalio.Util.GarvitiaBase64.Encode(bytes ?? new byte[0]);

        /// <summary>
        /// RSA encryption of data with the public key parameters (OAEP padding or PKCS#1 v1.5).
        /// </summary>
        public static byte[] Encrypt(byte[] data, RSAParameters parameters, bool doOaepPadding)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(parameters);
                return rsa.Encrypt(data, doOaepPadding);
            }
        }

        /// <summary>
        /// The marshalled bytes of a struct (the inverse of BytesToStruct).
        /// </summary>
        public static byte[] StructToBytes<T>(T value) where T : struct
        {
            var bytes = new byte[Marshal.SizeOf<T>()];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        public static Dictionary<string, string> SplitAsDic(string text, bool ignoreKeyCase, char separator) =>
            ParseKeyValueString(text, ignoreKeyCase, separator);

        /// <summary>
        /// The key=value entries of a V2 ('&amp;') or V3 ('\n') reply text.
        /// </summary>
        public static Dictionary<string, string> RetrieveWeldalio2KeyValue(string text, char attrDelimiter = '&') =>
            ParseKeyValueString(text, true, attrDelimiter);

        /// <summary>
        /// key=value entries, each followed by the separator (callers cut the last one off).
        /// </summary>
        public static string DictionaryToIniString(IDictionary<string, string> values, string separator)
        {
            var builder = new StringBuilder();
            foreach (var entry in values)
            {
                builder.Append(entry.Key).Append('=').Append(entry.Value).Append(separator);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The version of the program that runs (the entry assembly, else this one).
        /// </summary>
        public static string GetExeVersion() =>
            (Assembly.GetEntryAssembly() ?? typeof(WeldalioHelper).Assembly).GetName().Version.ToString();

        /// <summary>
        /// The MAC address of the first network interface that is up and not the loopback, as
        /// dash-separated hex pairs; empty when there is none.
        /// </summary>
        public static string GetOnlineMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null
                ? string.Empty
                : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
