/*
 * Holds the values of a trading login form and turns them into XML request strings. Four list-item
 * structs pair an enum value with a text key, so they can fill combo boxes directly. WeituoHelper
 * builds the login request from its properties. It chooses pincode or comm_pwd elements by
 * verification type, adds a token from the passport dictionary in one mode, and derives the ywlb
 * number from the routing type when one is set. It also decides whether Level2 login runs
 * automatically. SslCertificateHelper builds a shorter request of the same shape for certificate
 * viewing.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using System;
using System.Collections.Generic;
using static Weldalio.UI.Theme;

namespace Product.B2B
{
    /// <summary>
    /// 账户类型
    /// </summary>
    public struct AccountListItem
    {
        public AccountListItem(AccountType type, string text)
        {
            this.type = type;
            this.text = text;
        }

        /// <summary>
        /// The setters are private, so an item cannot be changed after construction; the converters
        /// match items by this type value.
        /// </summary>
        public AccountType type { get; private set; }
        public string text { get; private set; }

        public override string ToString()
        {
            // Text is a language key: null becomes an empty string before the lookup, and the
            // translated text is what a combo box shows. The other three list items do the same.
            return Languages.GetCurrentLanguageText(this.text ?? "", true);
        }
    }

    /// <summary>
    /// 验证方式
    /// </summary>
    public struct VerifyListItem
    {
        public VerifyListItem(VerifyType type, string text)
        {
            this.type = type;
            this.text = text;
        }

        public VerifyType type { get; private set; }
        public string text { get; private set; }

        public override string ToString()
        {
            return Languages.GetCurrentLanguageText(this.text ?? "", true);
        }
    }

    /// <summary>
    /// 交易路由类型
    /// </summary>
    public struct TradeRoutingListItem
    {
        public TradeRoutingListItem(TradeRoutingTypes type, string text)
        {
            this.Type = type;
            this.Text = text;
        }

        public TradeRoutingTypes Type { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Languages.GetCurrentLanguageText(this.Text ?? string.Empty, true);
        }
    }

    /// <summary>
    /// 委托通的业务列表
    /// </summary>
    public struct YwlbListItem
    {
        public YwlbListItem(YWLBTypes type, string text)
        {
            this.Type = type;
            this.Text = text;
        }

        public YWLBTypes Type { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Languages.GetCurrentLanguageText(this.Text ?? string.Empty, true);
        }
    }

    public class WeituoHelper
    {
        public string account { get; set; }
        public AccountType account_type { get; set; }
        public string trade_pwd { get; set; }
        public VerifyType comm_type { get; set; }
        public string comm_pwd { get; set; }
        /// <summary>
        /// Nullable: MakeExtraRequest treats null the same as true.
        /// </summary>
        public bool? default_pincode { get; set; }
        public YWLBTypes ywlb { get; set; }
        public string deptid { get; set; } = "";
        public string deptname { get; set; } = "";
        /// <summary>
        /// 交易路由类型
        /// </summary>
        public TradeRoutingTypes RoutingType { get; set; } = TradeRoutingTypes.UnKnow;
        /// <summary>
        /// 是否添加掩码账号
        /// </summary>
        public bool IsMaskAccount { get; set; }

        public LoginOtherAccount login_ptjy { get; set; } = LoginOtherAccount.None;
        public LoginOtherAccount login_rzrq { get; set; } = LoginOtherAccount.None;
        /// <summary>
        /// 连接到服务器类型：登录类型
        /// </summary>
        public LoginTypes LoginType { get; set; }
        /// <summary>
        /// 连接到服务器类型：发包类型
        /// </summary>
        public IsLinkFast link_fast { get; set; } = IsLinkFast.False;
        /// <summary>
        /// 是否启用Level2
        /// </summary>
        public bool EnableLevel2 { get; set; }
        /// <summary>
        /// Level2登录类型
        /// </summary>
        public L2LoginTypes Level2LoginType { get; set; }
        /// <summary>
        /// 获取委托通额外的请求包
        /// </summary>
        /// <returns></returns>
        public string MakeExtraRequest()
        {
            // InnerXml returns the whole document, declaration included, as a .NET string, so GBK
            // appears only as a label in that text.
            var doc = new System.Xml.XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", string.Empty));
            var xml_root = doc.CreateElement("request");
            doc.AppendChild(xml_root);

            xml_root.AppendChild(get_XmlElement(doc, "cmd", "login"));
            xml_root.AppendChild(get_XmlElement(doc, "account", account));
            xml_root.AppendChild(get_XmlElement(doc, "deptid", this.deptid));
            xml_root.AppendChild(get_XmlElement(doc, "deptname", ""));
            // An enum is written as the single character whose code is the enum's numeric value;
            // for example, a member with value '2' is written as "2".
            xml_root.AppendChild(get_XmlElement(doc, "account_type", ((char)this.account_type).ToString()));
            xml_root.AppendChild(get_XmlElement(doc, "server", ""));
            xml_root.AppendChild(get_XmlElement(doc, "trade_pwd", trade_pwd));

            // The SSL branch writes sslmode and pincode, and the other branch writes comm_pwd and
            // comm_type, so no request carries both sets.
            if (this.comm_type == VerifyType.SSLEncryption)
            {
                xml_root.AppendChild(get_XmlElement(doc, "sslmode", "1"));
                // With null or true, default_pincode is "1" and pincode goes empty; only an
                // explicit false sends comm_pwd as the pincode.
                bool newPinCode = this.default_pincode.GetValueOrDefault(true);
                if (newPinCode)
                {
                    xml_root.AppendChild(get_XmlElement(doc, "default_pincode", "1"));
                    xml_root.AppendChild(get_XmlElement(doc, "pincode", ""));
                }
                else
                {
                    xml_root.AppendChild(get_XmlElement(doc, "default_pincode", "0"));
                    xml_root.AppendChild(get_XmlElement(doc, "pincode", comm_pwd));
                }
            }
            else
            {
                xml_root.AppendChild(get_XmlElement(doc, "comm_pwd", comm_pwd));
                xml_root.AppendChild(get_XmlElement(doc, "comm_type", ((char)this.comm_type).ToString()));
            }

            // 加入动态口令Token。
            if (this.comm_type == VerifyType.DynamicToken && AuthPassportExtension.PassportValueDictionary.TryGetValue("WT_Token", out string token))
            {
                // Unlike the other fields, wt_token is left out entirely when the mode is not
                // DynamicToken or the dictionary lacks the key.
                xml_root.AppendChild(get_XmlElement(doc, "wt_token", token));
            }

            xml_root.AppendChild(get_XmlElement(doc, "wt_showmini", "1"));

            xml_root.AppendChild(get_XmlElement(doc, "login_type", ((char)LoginType).ToString()));
            // Uses YwlbTypesId, so a known routing type replaces the business-type digit here.
            xml_root.AppendChild(get_XmlElement(doc, "ywlb", YwlbTypesId.ToString()));
            
            // The nested data element carries flags. is_save_account is always "1", and
            // is_ptdlrzrq is "1" only for Auto, so Only and None both send "0".
            var data = doc.CreateElement("data");
            xml_root.AppendChild(data);

            data.AppendChild(get_XmlElement(doc, "is_save_account", "1"));
            data.AppendChild(get_XmlElement(doc, "is_mask_account", IsMaskAccount ? "1" : "0"));
            data.AppendChild(get_XmlElement(doc, "is_link_fast", ((char)link_fast).ToString()));
            data.AppendChild(get_XmlElement(doc, "is_ptdlrzrq", login_rzrq == LoginOtherAccount.Auto ? "1" : "0"));

            return doc.InnerXml;
        }

        private System.Xml.XmlElement get_XmlElement(System.Xml.XmlDocument document, string name, string value)
        {
            // A null or empty value still produces an element with no text instead of omitting it;
            // setting InnerText escapes XML special characters.
            var element = document.CreateElement(name);
            if (!string.IsNullOrEmpty(value))
            {
                element.InnerText = value;
            }
            return element;
        }

        /// <summary>
        /// 是否启用了自动登录Level2
        /// </summary>
        /// <returns></returns>
        public bool IsAutoLoginLevel2()
        {
            // True only when all three hold: Level2 is enabled, the login type is FormalEnv or
            // SimulatedEnv, and the Level2 mode is LoginByAuto.
            if (!EnableLevel2) return false;

            if (LoginType != LoginTypes.FormalEnv && LoginType != LoginTypes.SimulatedEnv) return false;

            if (Level2LoginType == L2LoginTypes.LoginByAuto) return true;

            return false;
        }

        public int YwlbTypesId
        {
            get
            {
                return GetYwlbTypesId(ywlb, RoutingType);
            }
        }

        /// <summary>
        /// 获取业务类别Id
        /// </summary>
        /// <param name="ywlb"></param>
        /// <param name="routingType"></param>
        /// <returns></returns>
        public static int GetYwlbTypesId(YWLBTypes ywlb, TradeRoutingTypes routingType)
        {
            // 如果有交易路由则ywlb需要为交易路由Id
            if (routingType != TradeRoutingTypes.UnKnow)
                return (int)routingType;
            // The enum's value is expected to be a digit character; for example, a member with
            // value '3' gives '3' - '0' = 3.
            return (char)ywlb - '0';
        }
    }

    /// <summary>
    /// Sll证书查看
    /// </summary>
    public class SslCertificateHelper
    {
        /// <summary>
        /// Unlike WeituoHelper, DefaultPincode is a plain bool with no null default, and Ywlb is
        /// written as its raw character with no routing substitution.
        /// </summary>
        public string Account { get; set; }
        public YWLBTypes Ywlb { get; set; }
        public bool DefaultPincode { get; set; }
        public AccountType AccountType { get; set; }
        public string Pincode { get; set; }
        public string Deptid { get; set; }

        /// <summary>
        /// 获取额外的请求包
        /// </summary>
        /// <returns></returns>
        public string MakeExtraRequest()
        {
            // Same declaration and root as the login request, but there is no cmd element and no
            // data section.
            var doc = new System.Xml.XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "GBK", string.Empty));
            var xmlRoot = doc.CreateElement("request");
            doc.AppendChild(xmlRoot);

            xmlRoot.AppendChild(get_XmlElement(doc, "account", this.Account));
            xmlRoot.AppendChild(get_XmlElement(doc, "ywlb", ((char)this.Ywlb).ToString()));
            xmlRoot.AppendChild(get_XmlElement(doc, "account_type", ((char)this.AccountType).ToString()));

            if (this.DefaultPincode)
            {
                xmlRoot.AppendChild(get_XmlElement(doc, "default_pincode", "1"));
                xmlRoot.AppendChild(get_XmlElement(doc, "pincode", ""));
            }
            else
            {
                xmlRoot.AppendChild(get_XmlElement(doc, "default_pincode", "0"));
                xmlRoot.AppendChild(get_XmlElement(doc, "pincode", Pincode));
            }
            xmlRoot.AppendChild(get_XmlElement(doc, "deptid", Deptid));

            return doc.InnerXml;
        }

        private System.Xml.XmlElement get_XmlElement(System.Xml.XmlDocument document, string name, string value)
        {
            // Same helper as in WeituoHelper: empty or null values still produce an empty element.
            var element = document.CreateElement(name);
            if (!string.IsNullOrEmpty(value))
            {
                element.InnerText = value;
            }
            return element;
        }
    }
}
