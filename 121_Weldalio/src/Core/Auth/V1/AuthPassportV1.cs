/*
 * Builds an authentication passport from an XML response and answers questions about it. One of
 * the two static loaders parses the XML and hands it to ImportConfig. ImportConfig reads the
 * result code and message, then splits the pipe-separated key=value passport string into
 * PassportValueDictionary and parses four server group lists from it. The expiry, permission and
 * delayed-market properties all read that dictionary, so they only have data after a successful
 * import. MakePassport64Value packs the passport body and signature into a base64 binary packet.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Auth.V1;

public class AuthPassportV1 : IAuthPassport
{
    /// <summary>
    /// Because the constructor is protected, instances come only from the static loaders, from
    /// BadValue, or from subclasses.
    /// </summary>
    protected AuthPassportV1() { }

    /// <summary>
    /// 是否过期
    /// </summary>
    public virtual bool IsExpired
    {
        get
        {
            try
            {
                if (PassportValueDictionary.ContainsKey("signvalid"))
                {
                    // Parsing failures and a missing key both fall through to the catch or the
                    // final return, so the passport then counts as not expired.
                    var p = DateTime.ParseExact(PassportValueDictionary["signvalid"], "yyyyMMddHH", System.Globalization.CultureInfo.CurrentCulture);
                    // Expiry is reported early: if the validity hour is 10 hours ahead, TotalHours
                    // is 10, which is under 12, so the passport already counts as expired.
                    if ((p - DateTime.Now).TotalHours < 12) return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }

    /// <summary>
    /// 把"1,111111;2,11111;"类似的这种sid字符串解析成字典进行管理
    /// </summary>
    public Dictionary<string, string> SidDictionary
    {
        get
        {
            var dic = new Dictionary<string, string>();
            // The dictionary is rebuilt on every get, and a missing "sid" key throws
            // KeyNotFoundException, which HasPermission catches.
            var strAccess = PassportValueDictionary["sid"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var perAccess in strAccess)
            {
                var values = perAccess.Split(',');
                // For example, "1,111111;2,11111;" gives {"1":"111111","2":"11111"}, and a
                // repeated key keeps its last value.
                dic[values[0]] = values[1];
            }

            return dic;
        }
    }


    /// <summary>
    /// 延时行情
    /// </summary>
    public virtual List<string> DelayMarketList
    {
        get
        {
            try
            {
                // For example, "SH-1;SZ-0" yields ["SH"]; Replace removes every "-1" in an entry,
                // not only the suffix. A missing key lands in the catch and gives an empty list.
                return PassportValueDictionary["MarketCode"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(market_info => market_info.EndsWith("-1")).Select(market_info => market_info.Replace("-1", "")).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }
    }

    /// <summary>
    /// 是否是坏了的Passport（不正常的Passport，即不是空的又不是正常的）
    /// </summary>
    public bool IsBad
    {
        // ImportConfig returns before reading any passport data when the code is negative, and
        // BadValue uses -100.
        get { return this.ErrorCode < 0; }
    }

    public List<DataServerGroup> ServerGroupsV1 { get; protected set; }
    public List<DataServerGroup> ServerGroupsV2 { get; protected set; }
    public List<DataServerGroup> ServerGroupsV3 { get; protected set; }
    public List<DataServerGroup> ServerGroupsV1Info { get; protected set; }

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public string PassportValueString { get; set; }

    public string FixedPassportValueString
    {
        get
        {
            //加这个判断是为了解决柜台在passport中会自动加上signlength参数的bug
            var index = PassportValueString.IndexOf("|signlength");
            // Everything from the first "|signlength" onward is dropped, so
            // "a=1|signlength=20|b=2" becomes "a=1".
            if (index < 0) return PassportValueString;
            var fixedPassportValueString = PassportValueString.Remove(index);
            return fixedPassportValueString;
        }
    }
    public string Signature { get; set; }

    /// <summary>
    /// Defaults to true, so MakePassport64Value uses the trimmed string unless a caller clears this
    /// flag.
    /// </summary>
    public bool NeedFixPassportValueString { get; set; } = true;

    protected XElement imported_xe { get; set; }

    public Dictionary<string, string> PassportValueDictionary { get; } = new();

    public static AuthPassportV1 LoadFromAuthCenterResponse(string authCenterResponse)
    {
        var m = new AuthPassportV1();
        // XElement.Parse throws on malformed XML, and the root itself must contain the ret and
        // item elements.
        var xe = XElement.Parse(authCenterResponse);
        m.imported_xe = xe;
        m.ImportConfig(xe);
        return m;
    }

    public static AuthPassportV1 LoadFromPlatformResponse(string platformResponse)
    {
        var m = new AuthPassportV1();
        var xe = XElement.Parse(platformResponse);
        // Here the ret and item elements sit under a "verify" child, and that child is what gets
        // stored and exported.
        var rnelement = xe.Element("verify");
        m.imported_xe = rnelement;
        m.ImportConfig(m.imported_xe);
        return m;
    }

    public override string ToString()
    {
        return ExportConfig().ToString();
    }

    /// <summary>
    /// 判断是否有权限
    /// </summary>
    /// <param name="PermissionID">权限编号</param>
    /// <param name="SubFunctionID">子权限编号</param>
    public virtual bool HasPermission(int PermissionID, int SubFunctionID)
    {
        // Sub-function IDs are 1-based positions in the sid value: with sid "1,0101",
        // HasPermission(1,2) reads index 1, '1', and returns true. An ID of 0 indexes -1 and
        // throws, so it ends up as false through the catch.
        try
        {
            //权限识别算法：通过输入权限编号对应哈希表，返回字符串向量，若子权限编号在字符串向量里则有权使用

           SidDictionary.TryGetValue(PermissionID.ToString(), out string permissionString);
            if (permissionString != null)
                if (permissionString.Length >= SubFunctionID)
                    return permissionString[SubFunctionID - 1] == '1';
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public virtual string MakePassport64Value()
    {
        var body = PassportValueString;
        if (NeedFixPassportValueString)
        {
            body = FixedPassportValueString;
        }

        // Pipe separators become CRLF line breaks, and one more CRLF ends the body before it is
        // GBK encoded.
        body = body.Replace("|", "\r\n") + "\r\n";
        var bodyData = WeldalioHelper.GbkEncoding.GetBytes(body);

        var sign = WeldalioHelper.EncodeSignature(WeldalioHelper.GbkEncoding.GetBytes(Signature));
        // TotalSize counts the header, signature, body and one trailing zero byte, and it is
        // truncated to short.
        var head = new AuthPackHead { TotalSize = (short)(Marshal.SizeOf(typeof(AuthPackHead)) + bodyData.Length + sign.Length + 1), AuthType = 6, SignatureLength = (short)sign.Length };
        var headData = WeldalioHelper.StructToBytes(head);
        // Packet layout is header, then signature, then body, then a single zero byte.
        return Convert.ToBase64String(WeldalioHelper.CombineBytes(new[] { headData, sign, bodyData, new byte[1] }));
    }

    public string GetValue(string key, string defaultRet = "")
    {
        if (PassportValueDictionary.ContainsKey(key))
            return PassportValueDictionary[key];
        return defaultRet;
    }

    /// <summary>
    /// Parses comma-separated groups of the form host:port:tags:children:conntag:priority:name,
    /// where tags are ';'-separated and children are '#'-separated. Null or empty input gives an
    /// empty list.
    /// </summary>
    private static List<DataServerGroup> ParseDataServerGroups(string M_value)
    {
        if (string.IsNullOrEmpty(M_value)) return new List<DataServerGroup>();

        var groups = new List<DataServerGroup>();

        foreach (var server_group in M_value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var kvs = server_group.Split(':').ToList();
            var M_host = kvs[0];
            // A group with an empty port field is skipped entirely, and its children are skipped
            // with it.
            if (!string.IsNullOrEmpty(kvs[1]))
            {
                var M_port = ushort.Parse(kvs[1]);

                var Ms_tag = kvs[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                var Ms_conn_tag = string.Empty;
                try
                {
                    // Fields past the third are optional; an out-of-range index is caught and the
                    // default is kept.
                    Ms_conn_tag = kvs[4];
                }
                catch (Exception)
                {
                }

                var Ms_priority = (ushort)0;
                try
                {
                    ushort.TryParse(kvs[5], out Ms_priority);
                }
                catch (Exception)
                {
                }

                var Ms_group_name = string.Empty;
                try
                {
                    Ms_group_name = kvs[6];
                }
                catch (Exception)
                {
                }

                // Every top-level group is marked Primary.
                var group = new DataServerGroup { HostOrIp = M_host, Port = M_port, ServiceTags = Ms_tag, TagString = Ms_conn_tag, GroupName = Ms_group_name, Priority = DataServerGroupPriority.Primary };

                groups.Add(group);
                // Children are only read when the group has at least four fields.
                if (kvs.Count >= 4)
                {
                    var children_server_groups = kvs[3].Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var child_server_group in children_server_groups)
                    {
                        // Each child is "host-port-conntag-priority-name"; because empty parts are
                        // removed, an empty middle part shifts the later fields left. A child with
                        // fewer than two parts is ignored.
                        var values = child_server_group.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length >= 2)
                        {
                            var C_M_host = values[0];
                            var C_M_port = ushort.Parse(values[1]);

                            var C_Ms_conn_tag = string.Empty;
                            try
                            {
                                C_Ms_conn_tag = values[2];
                            }
                            catch (Exception)
                            {
                            }

                            var C_Ms_priority = (ushort)0;
                            try
                            {
                                ushort.TryParse(values[3], out C_Ms_priority);
                            }
                            catch (Exception)
                            {
                            }

                            var C_M_group_name = string.Empty;
                            try
                            {
                                C_M_group_name = values.Length > 4 ? values[4] : string.Empty;
                            }
                            catch (Exception)
                            {
                            }

                            // A child inherits its parent's service tags and is marked Secondary.
                            var i_group = new DataServerGroup { HostOrIp = C_M_host, Port = C_M_port, ServiceTags = Ms_tag, TagString = C_Ms_conn_tag, GroupName = C_M_group_name, Priority = DataServerGroupPriority.Secondary };

                            group.ChildrenGroups.Add(i_group);
                        }
                    }
                }
            }
        }

        return groups;
    }

    /// <summary>
    /// 将通行证导出为XML
    /// </summary>
    public XElement ExportConfig()
    {
        var x = new XElement("AuthPassportV1");
        // The exported element wraps whatever was imported, so ToString shows the stored response
        // XML under an AuthPassportV1 root.
        x.Add(imported_xe);
        return x;
    }

    public void ImportConfig(XElement xe)
    {
        var rnelement = xe.Element("ret");
        ErrorMessage = rnelement.Attribute("msg").Value;
        var int_value = 0;
        // A non-numeric code leaves ErrorCode unchanged and the import continues.
        if (int.TryParse(rnelement.Attribute("code").Value, out int_value))
        {
            ErrorCode = int_value;
            if (ErrorCode < 0)
            {
                // Returning here leaves the dictionary empty and all four server group lists null.
                return;
            }
        }
        var itemelement = xe.Element("item");
        PassportValueString = itemelement.Attribute("passport").Value;
        Signature = itemelement.Attribute("signature").Value;

        var passport_list = PassportValueString.Split('|');
        foreach (var passport_item in passport_list)
        {
            if (string.IsNullOrEmpty(passport_item)) continue;
            var key_value = passport_item.Split('=');
            var passport_key = key_value[0];
            var passport_value = string.Empty;
            // An item with no '=' keeps an empty value, and so does an item with more than one
            // '=', such as "k=a=b". A repeated key keeps its last value.
            if (key_value.Length == 2)
            {
                passport_value = key_value[1];
            }

            PassportValueDictionary[passport_key] = passport_value;
        }

        PassportValueDictionary.TryGetValue("M_hqdns", out var M_hqdns);
        // M_hqdns feeds the V2 list and M_wg the V3 list; a missing key passes null and gives an
        // empty list.
        ServerGroupsV2 = ParseDataServerGroups(M_hqdns);
        ServerGroupsV3 = ParseV3Groups();

        PassportValueDictionary.TryGetValue("M_hq", out var M_hq);
        // M_hq feeds the V1 list and M_zx the V1Info list.
        ServerGroupsV1 = ParseDataServerGroups(M_hq);
        PassportValueDictionary.TryGetValue("M_zx", out var M_zx);
        ServerGroupsV1Info = ParseDataServerGroups(M_zx);
    }

    private List<DataServerGroup> ParseV3Groups()
    {
        PassportValueDictionary.TryGetValue("M_wg", out var M_wg);

        return ParseDataServerGroups(M_wg);
    }

    /// <summary>
    /// One shared static instance whose IsBad is true; it has no imported element, so its
    /// dictionary is empty.
    /// </summary>
    public static AuthPassportV1 BadValue = new AuthPassportV1 { ErrorCode = -100 };
}
