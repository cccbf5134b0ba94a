/*
 * Builds an authorization passport from an XML response and answers questions about it. Both
 * loaders parse the text and keep the chosen element in imported_xe, then hand it to ImportConfig.
 * ImportConfig reads an error element, then takes a '|'-separated key=value string and a signature
 * from a second element. It fills PassportValueDictionary from that string and turns four of its
 * entries into server group lists. SidDictionary, DelayMarketList, IsExpired and GetValue all read
 * that dictionary, so they only give useful answers after ImportConfig has filled it.
 * MakePassport64Value packs the passport string and the encoded signature behind a binary header
 * and returns Base64 text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using App.Text;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Auth.V1
{
    public class AuthPassportV1 : Interfaces.Auth.IAuthPassport
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<DataServerGroup> serverGroupsV1;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<DataServerGroup> serverGroupsV2;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<DataServerGroup> serverGroupsV3;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<DataServerGroup> serverGroupsV1Info;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int errorCode;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string errorMessage;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string passportValueString;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool needFixPassportValueString = true;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string signature;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly Dictionary<string, string> passportValueDictionary = new Dictionary<string, string>();

        /// <summary>
        /// One shared instance whose ErrorCode of -100 makes IsBad true, because IsBad only checks
        /// ErrorCode &lt; 0.
        /// </summary>
        public static AuthPassportV1 BadValue = new AuthPassportV1 { ErrorCode = -100 };

        /// <summary>
        /// Instances come only from the static loaders or from derived classes.
        /// </summary>
        protected AuthPassportV1() { }

        /// <summary>
        /// 根据认证中心返回的报文加载配置
        /// </summary>
        /// <param name="authCenterResponse">认证中心的返回信息</param>
        /// <returns></returns>
        public static AuthPassportV1 LoadFromAuthCenterResponse(string authCenterResponse)
        {
            AuthPassportV1 ret = new AuthPassportV1();
            var xmlEle = XElement.Parse(authCenterResponse);
            // imported_xe is set before ImportConfig runs, so ExportConfig still returns the full
            // response when ImportConfig stops early on a negative error code; malformed XML makes
            // XElement.Parse throw before anything is set.
            ret.imported_xe = xmlEle;
            ret.ImportConfig(xmlEle);

            return ret;
        }

        public static AuthPassportV1 LoadFromPlatformResponse(string platformResponse)
        {
            AuthPassportV1 ret = new AuthPassportV1();
            var xmlEle = XElement.Parse(platformResponse);
            // Only one child element of the platform response is kept; if that child is missing,
            // Element returns null and ImportConfig then throws when it reads from it.
            ret.imported_xe = xmlEle.Element(StringTable.GetString510());
            ret.ImportConfig(ret.imported_xe);
            return ret;
        }

        public override string ToString()
        {
            return ExportConfig().ToString();
        }

        public virtual bool HasPermission(int PermissionID, int SubFunctionID)
        {
            try
            {
                string pValue;
                // SidDictionary is rebuilt on every call, and SubFunctionID is 1-based: with flags
                // "1011", SubFunctionID 3 reads index 2 and gives true, while 5 exceeds the length
                // and gives false; 0 reaches index -1, whose exception the catch turns into false,
                // as it does for a missing permissions key.
                SidDictionary.TryGetValue(PermissionID.ToString(), out pValue);
                if (pValue != null && pValue.Length >= SubFunctionID)
                {
                    return pValue[SubFunctionID - 1] == '1';
                }
                return false;
            }
            catch (Exception)
            { //防止用户做空判断
                return false;
            }
        }

        /// <summary>
        /// 生成行情通行证
        /// </summary>
        /// <returns></returns>
        public virtual string MakePassport64Value()
        {
            string ret = string.Empty;

            // The local variable shadows the field of the same name, and the field itself is never
            // changed here.
            string passportValueString = PassportValueString;
            if (NeedFixPassportValueString)
                passportValueString = FixedPassportValueString;
            // Every occurrence of one table string is replaced by a second, and one more copy of
            // the second string is appended at the end.
            passportValueString = passportValueString.Replace(StringTable.GetString477(), StringTable.GetString434()) + StringTable.GetString434();
            var bPassportValue = WeldalioHelper.GbkEncoding.GetBytes(passportValueString);
            var bSignature = WeldalioHelper.GbkEncoding.GetBytes(Signature);

            byte[] encodeSignature = WeldalioHelper.EncodeSignature(bSignature);
            // The length counts the header, the passport bytes, the encoded signature and one
            // trailing zero byte; for example, a 16-byte header with 200 passport bytes and 128
            // signature bytes gives 345. TotalSize is a short, so the sum must stay at or below
            // 32767 to be stored unchanged.
            int bodyLength = Marshal.SizeOf(typeof(AuthPackHead)) + bPassportValue.Length + encodeSignature.Length + 1;

            AuthPackHead packHead = new AuthPackHead
            {
                TotalSize = (short)bodyLength,
                AuthType = (short)6,
                SignatureLength = (short)encodeSignature.Length,
            };

            byte[] headBytes = WeldalioHelper.StructToBytes(packHead);
            // The order is header, encoded signature, passport bytes, then one zero byte;
            // SignatureLength in the header marks where the signature ends and the passport
            // begins.
            byte[] authRequestBytes = WeldalioHelper.CombineBytes(headBytes, encodeSignature, bPassportValue, new byte[1]);

            string base64String = Convert.ToBase64String(authRequestBytes);

            return base64String;
        }

        /// <summary>
        /// 行情通行证是否过期，判断条件是当前时间和过期时间的差值是否小于12个小时
        /// </summary>
        public virtual bool IsExpired
        {
            get
            {
                try
                {
                    // Returns true when fewer than 12 hours remain, and also when the time has
                    // already passed. For example, an expiry at 10:00 tomorrow checked at 23:00
                    // today leaves 11 hours, so the result is true. A missing key or a date that
                    // does not parse falls through to false.
                    if (PassportValueDictionary.ContainsKey(StringTable.GetString511()))
                    {
                        string expireTime = PassportValueDictionary[StringTable.GetString511()];
                        DateTime expireDate = DateTime.ParseExact(expireTime, StringTable.GetString512(), CultureInfo.CurrentCulture);
                        if ((expireDate - DateTime.Now).TotalHours < 12)
                        {
                            return true;
                        }
                    }

                }
                catch (Exception)
                {
                }
                return false;
            }
        }



        /// <summary>
        /// 功能列表
        /// </summary>
        public Dictionary<string, string> SidDictionary
        {
            get
            {
                // Splits ';'-separated "id,flags" pairs into a new dictionary on every get; for
                // example, "1,101;2,11" gives {"1":"101","2":"11"}. A repeated id keeps the last
                // value. A missing key or a pair without a comma throws to the caller.
                Dictionary<string, string> ret = new Dictionary<string, string>();
                string permissions = PassportValueDictionary[StringTable.GetString513()];
                string[] substrings = permissions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var v in substrings)
                {
                    string[] keyPair = v.Split(',');
                    ret[keyPair[0]] = keyPair[1];
                }
                return ret;
            }
        }

        /// <summary>
        /// 权限延时市场清单
        /// </summary>
        public virtual List<string> DelayMarketList
        {
            get
            {
                try
                {
                    string delayPService = PassportValueDictionary[StringTable.GetString514()];
                    var items = delayPService.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Keeps only items that end with one table suffix and replaces that suffix
                    // with another table string. Any exception, such as a missing key, gives an
                    // empty list.
                    return items.Where(half => half.EndsWith(StringTable.CachedString899())).Select(half => half.Replace(StringTable.CachedString899(), StringTable.Text64())).ToList();
                }
                catch (Exception)
                { //防止用户做空判断
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// 是否是错误的passport
        /// </summary>
        public bool IsBad => ErrorCode < 0;

        /// <summary>
        /// 服务器列表，从高往低，优先从上往下读取
        /// </summary>
        public List<DataServerGroup> ServerGroupsV1
        {
            // All four server group lists stay null when ImportConfig returns early on a negative
            // error code; otherwise they are non-null, even when empty.
            get => serverGroupsV1;
            protected set => serverGroupsV1 = value;
        }
        public List<DataServerGroup> ServerGroupsV2
        {
            get => serverGroupsV2;
            protected set => serverGroupsV2 = value;
        }
        public List<DataServerGroup> ServerGroupsV3
        {
            get => serverGroupsV3;
            protected set => serverGroupsV3 = value;
        }
        public List<DataServerGroup> ServerGroupsV1Info
        {
            get => serverGroupsV1Info;
            protected set => serverGroupsV1Info = value;
        }
        public int ErrorCode
        {
            get => errorCode;
            set => errorCode = value;
        }
        public string ErrorMessage
        {
            get => errorMessage;
            set => errorMessage = value;
        }
        public string PassportValueString
        {
            get => passportValueString;
            set => passportValueString = value;
        }
        public bool NeedFixPassportValueString
        {
            get => needFixPassportValueString;
            set => needFixPassportValueString = value;
        }
        public string FixedPassportValueString
        {
            get
            {
                //Not Thread Safe
                int index = PassportValueString.IndexOf(StringTable.GetString515());
                // Keeps the text before the first occurrence of the table marker. If the marker is
                // absent, IndexOf returns -1 and Remove throws ArgumentOutOfRangeException.
                return PassportValueString.Remove(index);
            }
        }
        public Dictionary<string, string> PassportValueDictionary => passportValueDictionary;

        public string GetValue(string key, string defaultRet = "")
        {
            // A key that is present with an empty value also returns "", so the result cannot tell
            // that case apart from the default.
            if (PassportValueDictionary.ContainsKey(key))
                return PassportValueDictionary[key];
            else
                return defaultRet;
        }

        /// <summary>
        /// 通行证的签名
        /// </summary>
        public string Signature
        {
            get => signature;
            set => signature = value;
        }

        /// <summary>
        /// HOST:PORT,HOST:PORT 格式的串反序列化为 ServerGroup 数组
        /// </summary>
        /// <param name="serverGroupString"></param>
        /// <returns></returns>
        private static List<DataServerGroup> ParseServerGroups(string serverGroupString)
        {
            // Takes comma-separated entries, each split on ':' into host, port, ';'-separated
            // tags, '#'-separated child segments, a tag string, a service port and a group name,
            // with the fields after the port optional. For example, "a:80:x;y:b-81#c-82:t:90:g"
            // yields one P0 group a:80 with tags x and y, tag string t and group g, plus P1
            // children b:81 and c:82.
            if (string.IsNullOrEmpty(serverGroupString)) return new List<DataServerGroup>();
            List<DataServerGroup> serverGroups = new List<DataServerGroup>();
            if (string.IsNullOrEmpty(serverGroupString)) return serverGroups;
            var serverGroupStrings = serverGroupString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string serverGroupStr in serverGroupStrings)
            {
                try
                {
                    string[] hostAndPort = serverGroupStr.Split(':');
                    // An entry with fewer than two parts, or a port outside 0–65535 or not
                    // numeric, is skipped without logging.
                    if (hostAndPort.Length < 2) continue;
                    string host = hostAndPort[0];
                    ushort port;
                    if (!ushort.TryParse(hostAndPort[1], out port)) continue;
                    string[] tags = Array.Empty<string>();
                    if (hostAndPort.Length > 2)
                    {
                        tags = hostAndPort[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    string tagstring = string.Empty;
                    if (hostAndPort.Length > 4)
                    {
                        tagstring = hostAndPort[4];
                    }
                    ushort ServicePort = 0;
                    if (hostAndPort.Length > 5)
                    {
                        ushort.TryParse(hostAndPort[5], out ServicePort);
                    }

                    string groupName = string.Empty;
                    if (hostAndPort.Length > 6)
                    {
                        groupName = hostAndPort[6];
                    }

                    DataServerGroup dataServerGroup = new DataServerGroup
                    {
                        HostOrIp = host,
                        Port = port,
                        ServiceTags = tags,
                        TagString = tagstring,
                        GroupName = groupName,
                        Priority = DataServerGroupPriority.P0
                    };
                    // The parent is added before its children are parsed. If a child port makes
                    // ushort.Parse throw, the parent stays in the list with the children read so
                    // far, and the catch logs the error and moves on to the next entry.
                    serverGroups.Add(dataServerGroup);

                    if (hostAndPort.Length < 4) continue;
                    string[] SecondarySegments = hostAndPort[3].Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string ss in SecondarySegments)
                    {
                        // Child segments use '-' between host, port, tag string, service port and
                        // group, and each child reuses its parent's tags array.
                        string[] sections = ss.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if (sections.Length < 2) continue;
                        string chost = sections[0];
                        ushort cPort = ushort.Parse(sections[1]);
                        string ctagstring = string.Empty;
                        if (sections.Length > 2)
                        {
                            ctagstring = sections[2];
                        }
                        ushort cServicePort = 0;
                        if (sections.Length > 3)
                        {
                            ushort.TryParse(sections[3], out cServicePort);
                        }

                        string group = string.Empty;
                        if (sections.Length > 4)
                        {
                            group = sections[4];
                        }
                        DataServerGroup subDataServerGroup = new DataServerGroup
                        {
                            HostOrIp = chost,
                            Port = cPort,
                            ServiceTags = tags,
                            TagString = ctagstring,
                            GroupName = group,
                            Priority = DataServerGroupPriority.P1
                        };
                        dataServerGroup.ChildrenGroups.Add(subDataServerGroup);
                    }
                }
                catch (Exception ex)
                {

                    Core.Protocols.Logger.Error(StringTable.GetString516() + ex.Message, true);
                }
            }
            return serverGroups;
        }

        /// <summary>
        /// 把通行证转化为XML元素
        /// </summary>
        /// <returns></returns>
        public XElement ExportConfig()
        {
            XElement ret = new XElement(StringTable.GetString517());
            // If imported_xe is null, Add ignores it and the wrapper element is returned empty.
            ret.Add(imported_xe);
            return ret;
        }

        protected XElement imported_xe { get; set; }

        /// <summary>
        /// 从XML元素中读取通信配置
        /// </summary>
        /// <param name="xe"></param>
        public void ImportConfig(XElement xe)
        {
            XElement errInfo = xe.Element(StringTable.GetString518());
            // A missing error element or attribute throws NullReferenceException here. An error
            // code that does not parse leaves ErrorCode unchanged, which is 0 for a new instance.
            ErrorMessage = errInfo.Attribute(StringTable.GetString519()).Value;
            int tmpErrorCode = 0;
            if (int.TryParse(errInfo.Attribute(StringTable.Text80()).Value, out tmpErrorCode))
            {
                ErrorCode = tmpErrorCode;
                // On a negative code the dictionary stays empty, the signature stays null and the
                // server group lists stay null.
                if (ErrorCode < 0) return;
            }

            XElement abilities = xe.Element(StringTable.GetString520());

            PassportValueString = abilities.Attribute(StringTable.GetString521()).Value;
            Signature = abilities.Attribute(StringTable.GetString522()).Value;


            // "a=1|b=|c" gives a="1", b="" and c="", while "d=x=y" splits into three parts and so
            // also stores "". A repeated key keeps its last value. The dictionary is never
            // cleared, so calling ImportConfig again merges into the old entries.
            string[] kv_pair_strings = PassportValueString.Split('|');

            foreach (var kv in kv_pair_strings)
            {
                if (string.IsNullOrEmpty(kv)) continue;
                string[] tmpKeyValues = kv.Split('=');
                string tmpKey = tmpKeyValues[0];
                string tmpValue = string.Empty;
                if (tmpKeyValues.Length == 2)
                {
                    tmpValue = tmpKeyValues[1];
                }
                PassportValueDictionary[tmpKey] = tmpValue;
            }


            string serverGroupString;
            PassportValueDictionary.TryGetValue(StringTable.GetString523(), out serverGroupString);
            // A missing key leaves the string null, and ParseServerGroups turns null into an empty
            // list.
            ServerGroupsV2 = ParseServerGroups(serverGroupString);
            ServerGroupsV3 = LoadServerGroupsV3();


            string tmpServerGroupString;
            PassportValueDictionary.TryGetValue(StringTable.GetString524(), out tmpServerGroupString);
            ServerGroupsV1 = ParseServerGroups(tmpServerGroupString);

            //一级资讯分发
            string resultTxlDispatcherServers;
            PassportValueDictionary.TryGetValue(StringTable.GetString525(), out resultTxlDispatcherServers);
            ServerGroupsV1Info = ParseServerGroups(resultTxlDispatcherServers);
        }

        private List<DataServerGroup> LoadServerGroupsV3()
        {
            string aaaaV3;
            // Follows the same path as the other server group keys: a missing key gives an empty
            // list.
            PassportValueDictionary.TryGetValue(StringTable.GetString526(), out aaaaV3);
            List<DataServerGroup> serverGroups = ParseServerGroups(aaaaV3);

            return serverGroups;
        }
    }
}
