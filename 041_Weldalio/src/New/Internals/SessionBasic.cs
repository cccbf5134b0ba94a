/*
 * Parses login passports, builds binary login packets, and runs a quote session over a PackClient.
 * AuthPassport reads an XML reply into error fields, raw passport text, a signature and a key map.
 * MakePassport64Value packs that map and signature behind a small binary head, and
 * MakeAuthPackBytes wraps the result with the locale, login keys and MAC address. QuoteSession
 * connects its main client and sends the auth pack before anything else.
 */
using System;
using Weldalio.Core.Protocols;
using System.Xml.Linq;
using System.Linq;
using Weldalio;
using Weldalio.Sdk;
using Weldalio.New.Internals;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Weldalio.New.Internals
{
    public class ClientCollection : ObservableCollection<PackClient>
    {
       
    }

    public class AuthPassport
    {
        static public AuthPassport Parse(string xml_string)
        {
            return new AuthPassport(xml_string);
        }
         
        internal string error_code;
        internal string error_message;
        internal string passport_string;
        internal string signature;
        internal SortedDictionary<string, string> passport_map = new SortedDictionary<string, string>();

        private AuthPassport(string xml_string)
        {
             
            var auth_element = XElement.Parse(xml_string);

            // The XML needs a ret element with code and msg attributes and an item element with
            // passport and signature attributes; if one is missing, the .Value access throws
            // NullReferenceException.
            var error_element = auth_element.Element("ret");

            error_code = error_element.Attribute("code").Value;
            error_message = error_element.Attribute("msg").Value;

            var passport_element = auth_element.Element("item");
            passport_string = passport_element.Attribute("passport").Value;
            signature = passport_element.Attribute("signature").Value;

            // The passport is '|'-separated key=value pairs; e.g. "a=1|b|c=2=3" gives a="1", b="",
            // c="", since a value is kept only when splitting on '=' yields exactly two parts, and
            // a repeated key keeps its last value.
            var entries = passport_string.Split('|');

            foreach (var e in entries)
            {
                if (!String.IsNullOrEmpty(e))
                {
                    var kv = e.Split('=');

                    string key = kv[0];
                    string val = String.Empty;

                    if (kv.Length == 2)
                        val = kv[1];

                    passport_map[key] = val;
                }
            }

        }


        /// <summary>
        /// Verify types written as strings into the login text; MakeAuthPackBytes sends Quote.
        /// </summary>
        public static class VerifyType
        {
            internal const string Quote = "1";
            internal const string Download = "2";
            internal const string Info = "3";
        }

    }

    public abstract class QuoteSession
    {
        /// <summary>
        /// The constructor adds the only client, which MainClient returns as the first element.
        /// </summary>
        private ClientCollection clients = new ClientCollection();
        protected IPEndPoint end_point;

        public QuoteSession()
        {
            clients.Add(new PackClient());
        }

        public void StopSession()
        {
            foreach (var c in clients)
            {
                c.StopConnect();
            }
        }

        /// <summary>
        /// The auth pack is built and patched first, then the connection is opened, then the pack
        /// is sent.
        /// </summary>
        public async Task StartSessionAsync(IPEndPoint end_point)
        {
            byte[] auth_pack = MakeAuthPack();

            // When the pack is longer than 13 bytes and zip files are off, byte 12 is set to 0.
            if ((auth_pack.Length > 13) && !KnownHeadFlags.UseZipFile)
            {
                if (KnownHeadFlags.UseZipFile)
                    auth_pack[12] = 9;
                else
                    auth_pack[12] = 0;
            }

            await MainClient.ConnectAsync(end_point.Address.ToString(), end_point.Port);

            await MainClient.SendReqPackAsync(auth_pack);
        }

        #region "Auth Passport"

        internal static byte[] MakeAuthPack()
        {

            var passport = DataService.Current.FindService<Weldalio.Core.BratenorService>().GetAuthString();

            return passport.ToArray();
        }

        /// <summary>
        /// With Pack = 1 the head is 5 bytes (Int16, byte, Int16) with no padding, which is the
        /// size Marshal.SizeOf reports below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        struct ReqPackPassportHead
        {
            public Int16 TotalSize;
            public byte AuthType;
            public Int16 SignatureLength;
        }
        internal static byte[] MakeAuthPackBytes(AuthPassport passport)
        {
            // Layout: 'A', a 2-byte length of the locale (9, then 0), the locale, a 2-byte length
            // of the rest, the login INI text, then the Mac64 line.
            var part0 = WeldalioHelper.GbkEncoding.GetBytes("A");

            var part1 = WeldalioHelper.GbkEncoding.GetBytes("zh_CN.GBK");

            var part1_len = (byte)part1.Length;

            var part_0_1 = WeldalioHelper.CombineBytes(new byte[][] { part0, new byte[] { part1_len, 0x00 }, part1 });

            var auth_pack64 = MakePassport64Value(passport);

            var auth_pack_str = WeldalioHelper.DictionaryToIniString(new Dictionary<string, string>
            {
                {"Ask","login"},
                {"C-Version","weldalio_4.0.0.0"},
                {"C-Language","zh_CN.GBK"},
                {"Qsid","800"},
                {"Passport64",auth_pack64 },
                {"VerifyType",AuthPassport.VerifyType.Quote},
            },"\n");

            var bytes_of_auth_pack_string = WeldalioHelper.GbkEncoding.GetBytes(auth_pack_str);

            var mac_address = WeldalioHelper.GetOnlineMacAddress();
            var mac_64 = WeldalioHelper.GarvitiaBase64Encode(WeldalioHelper.GbkEncoding.GetBytes(mac_address));

            var mac_pack = WeldalioHelper.DictionaryToIniString(new Dictionary<string, string>
            {
                {"Mac64",mac_64}
            },"\n");

            var mac_pack_bytes = WeldalioHelper.GbkEncoding.GetBytes(mac_pack);

            var pack_len = (bytes_of_auth_pack_string.Length + mac_pack_bytes.Length);



            // The length is written low byte first; e.g. 300 = 0x012C becomes 0x2C, 0x01, and bits
            // above 16 are dropped.
            var _part3_high = (byte)(pack_len >> 8);
            var _part3_low = (byte)(pack_len & 0xff);

            var part3 = new byte[]{_part3_low,_part3_high};

            var full_pack = WeldalioHelper.CombineBytes(new byte[][] { part_0_1, part3, bytes_of_auth_pack_string, mac_pack_bytes });
            var full_pack_str = WeldalioHelper.GbkEncoding.GetString(full_pack);

            return full_pack;
        }

        internal static string MakePassport64Value(AuthPassport passport)
        {
            // Builds key=value lines joined by \r\n in the map's sorted key order, leaving out
            // M_hq, M_zx and download.
            var passport_text = String.Empty;
            foreach (var e in passport.passport_map)
            {
                if (e.Key == "M_hq" || e.Key == "M_zx" || e.Key == "download")
                    continue;

                passport_text += e.Key;
                passport_text += "=";
                passport_text += e.Value;
                passport_text += "\r\n";
            }
            // Drops the trailing \r\n; if every key was skipped the text is empty and Remove
            // throws ArgumentOutOfRangeException.
            passport_text = passport_text.Remove(passport_text.Length - 2, 2);

            var passport_text_bytes = WeldalioHelper.GbkEncoding.GetBytes(passport_text);

            var signature_bytes = WeldalioHelper.EncodeSignature(WeldalioHelper.GbkEncoding.GetBytes(passport.signature));

            // TotalSize counts the 5-byte head, signature and text but not the trailing zero; e.g.
            // 128 signature bytes and 40 text bytes give 173, and sizes over 32767 wrap in the
            // Int16 cast.
            var total_size_int32 = Marshal.SizeOf(typeof(ReqPackPassportHead)) + passport_text_bytes.Length + signature_bytes.Length;
            var head_bytes = WeldalioHelper.StructToBytes(new ReqPackPassportHead
            {

                TotalSize = (Int16)total_size_int32,
                AuthType = 6,
                SignatureLength = (Int16)signature_bytes.Length,

            });

            // Order is head, encoded signature, passport text, then a 0 byte, all passed through
            // GarvitiaBase64Encode.
            return WeldalioHelper.GarvitiaBase64Encode(WeldalioHelper.CombineBytes(new byte[][] { head_bytes, signature_bytes, passport_text_bytes, new byte[] { 0x00 } }));


        }

        /// <summary>
        /// Builds a login packet from DataService's stored user name and Base64 passport with
        /// VerifyType 4, prepends the header via Packet.AddPacketHeader, and returns the body
        /// length plus 13.
        /// </summary>
        private int MakePassportPpacket(ref byte[] data)
        {
            var part0 = Packet.StringToBytes("A");
            int MID_Length = 1;

            var part1 = Packet.StringToBytes("zh_CN.GBK");
            MID_Length += 2;


            var client_version = "weldalio_" + Weldalio.Sdk.Misc.application.get_version();
            var UserName = DataService.Current.auth_info.UserName;
            string VerifyType = "4";
            var part2 = String.Format("{0}={1}\n{2}={3}\n{4}={5}\n{6}=",
                                          "Ask", "login",
                                          "C-Version", client_version,
                                          "UserName", UserName,
                                          "Passport64"
                                     );

            var mac64 = Packet.Base64Encode(Core.misc_helper.GetMacAddress());

            var part3 = Packet.StringToBytes(String.Format("\n{0}={1}\n{2}={3}", "VerifyType", VerifyType, "Mac64", mac64));

            var passport64 = DataService.Current.auth_info.Passport.Base64Pack;
            part2 += passport64;

            MID_Length += 2;
            var MID = Packet.StringToBytes(part2);

            // LENGTH covers the login text and the VerifyType/Mac64 tail, the bytes that follow
            // it.
            var LENGTH = (MID.Length + part3.Length);

            var part1_len = (int)part1.Length;

            var packlist = part0.ToList();
            packlist.AddRange(Packet.ShortToBytes((short)part1_len));
            packlist.AddRange(part1);
            packlist.AddRange(Packet.ShortToBytes((short)LENGTH));
            packlist.AddRange(MID);
            packlist.AddRange(part3);

            data = packlist.ToArray();
            Packet.AddPacketHeader(ref data);
            return packlist.Count + 13;

        }
        #endregion

        protected PackClient MainClient
        {
            get
            {
                return clients.First();
            }
        }
    }

}
