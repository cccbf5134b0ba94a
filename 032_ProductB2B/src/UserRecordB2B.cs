/*
 * Adds brokerage-account settings to the base user record and round-trips them through XML.
 * ExportConfig writes base fields and the added settings as attributes of a UserRecord element.
 * ImportConfig first lets the base class read its part, then reads each added attribute; a missing
 * enum attribute keeps the current value and a missing bool falls back to a fixed string. Any
 * parse failure is logged, and properties set before it keep their new values. IsGuest adds names
 * starting with "guest" to the base test.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using System;
using System.Xml.Linq;

namespace Product.B2B
{
    public class UserRecordB2B : UserRecord
    {
        /// <summary>
        /// 账户属性
        /// </summary>
        public string AccountTypes { get; set; } = "";
        /// <summary>
        /// 营业部ID
        /// </summary>
        public string YYBID { get; set; } = "";
        /// <summary>
        /// 营业部名称
        /// </summary>
        public string YYBName { get; set; } = "";
        /// <summary>
        /// 账户验证方式
        /// </summary>
        public string VerifyTypes { get; set; } = "";
        /// <summary>
        /// 交易账户类型
        /// </summary>
        public YWLBTypes YWLBTypes { get; set; } = YWLBTypes.Putong;
        /// <summary>
        /// 服务器类型
        /// </summary>
        public TradeRoutingTypes RoutingTypes { get; set; } = TradeRoutingTypes.UnKnow;
        /// <summary>
        /// 隐藏账号
        /// </summary>
        public bool HiddenAccout { get; set; }
        /// <summary>
        /// 记住账号
        /// </summary>
        public bool RememberAccout { get; set; } = true;
        /// <summary>
        /// 协议信息
        /// </summary>
        public bool AgreementChecked { get; set; }
        /// <summary>
        /// SSL加密
        /// </summary>
        public bool SSLEncryptionDefault { get; set; }
        /// <summary>
        /// 是否开启自动登陆普通交易
        /// </summary>
        public LoginOtherAccount AutoLoginPtjy { get; set; } = LoginOtherAccount.None;
        /// <summary>
        /// 是否开启自动登陆融资交易
        /// </summary>
        public LoginOtherAccount AutoLoginRzrq { get; set; } = LoginOtherAccount.None;
        /// <summary>
        /// Neither ExportConfig nor ImportConfig touches this, so it exists only in memory.
        /// </summary>
        public WeituoHelper Helper { get; set; }

        public UserRecordB2B()
        {
        }
        /// <summary>
        /// All arguments go to the base constructor, and the B2B settings keep their initializer
        /// defaults.
        /// </summary>
        public UserRecordB2B(string userName, string password, bool isPasswordSaved, bool isOauthLogin, bool need_prompt_change_password, string exprireTimestamp) : base(userName, password, isPasswordSaved, isOauthLogin, need_prompt_change_password, exprireTimestamp)
        {
        }

        public override XElement ExportConfig()
        {
            var xe = new XElement("UserRecord");
            xe.Add(new XAttribute("InputedUserName", InputedUserName));
            xe.Add(new XAttribute("SavedPassword", SavedPassword));
            xe.Add(new XAttribute("IsPasswordSaved", IsPasswordSaved));
            xe.Add(new XAttribute("NeetPromptChangePassword", NeetPromptChangePassword));
            xe.Add(new XAttribute("ExpireTimestamp", ExpireTimestamp));
            xe.Add(new XAttribute("AccountTypes", AccountTypes));
            xe.Add(new XAttribute("YYBID", YYBID));
            xe.Add(new XAttribute("YYBName", YYBName));
            xe.Add(new XAttribute("VerifyTypes", VerifyTypes));
            // Enums are written by name, so YWLBTypes.Putong becomes "Putong", the form Enum.Parse
            // reads back in ImportConfig.
            xe.Add(new XAttribute("YWLBTypes", YWLBTypes));
            xe.Add(new XAttribute("RoutingTypes", RoutingTypes));
            xe.Add(new XAttribute("HiddenAccout", HiddenAccout));
            xe.Add(new XAttribute("RememberAccout", RememberAccout));
            xe.Add(new XAttribute("AgreementChecked", AgreementChecked));
            xe.Add(new XAttribute("SSLEncryptionDefault", SSLEncryptionDefault));
            xe.Add(new XAttribute("AutoLoginPtjy", AutoLoginPtjy));
            xe.Add(new XAttribute("AutoLoginRzrq", AutoLoginRzrq));
            return xe;
        }
        public override void ImportConfig(XElement xe)
        {
            try
            {
                // This runs first, so an exception in the base import skips every B2B field.
                base.ImportConfig(xe);
                AccountTypes = (xe.Attribute("AccountTypes")?.Value ?? "");
                YYBID = (xe.Attribute("YYBID")?.Value ?? "");
                YYBName = (xe.Attribute("YYBName")?.Value ?? "");
                VerifyTypes = (xe.Attribute("VerifyTypes")?.Value ?? "");
                var YWLBTypes_str = xe.Attribute("YWLBTypes")?.Value ?? "";
                
                var RoutingTypes_str = xe.Attribute("RoutingTypes")?.Value ?? "";
                var ary_ptjy_login = xe.Attribute("AutoLoginPtjy")?.Value ?? "";
                var ary_rzrq_login = xe.Attribute("AutoLoginRzrq")?.Value ?? "";
                // An empty string means the attribute was missing, so the current value, normally
                // the initializer default, is kept. Enum.Parse would throw on an empty string.
                if (YWLBTypes_str.Length > 0)
                {
                    // Enum.Parse throws on an unknown name, which jumps to the catch and leaves
                    // the later fields unread.
                    YWLBTypes = (YWLBTypes)Enum.Parse(YWLBTypes.GetType(), YWLBTypes_str);
                }
                if (RoutingTypes_str.Length > 0)
                {
                    RoutingTypes = (TradeRoutingTypes)Enum.Parse(RoutingTypes.GetType(), RoutingTypes_str);
                }
                // A missing attribute becomes "False", or "True" for RememberAccout, matching the
                // property defaults. A value that is not a bool throws.
                HiddenAccout = bool.Parse(xe.Attribute("HiddenAccout")?.Value ?? bool.FalseString);
                RememberAccout = bool.Parse(xe.Attribute("RememberAccout")?.Value ?? bool.TrueString);
                AgreementChecked = bool.Parse(xe.Attribute("AgreementChecked")?.Value ?? bool.FalseString);
                SSLEncryptionDefault = bool.Parse(xe.Attribute("SSLEncryptionDefault")?.Value ?? bool.FalseString);
                if (ary_ptjy_login.Length > 0)
                {
                    AutoLoginPtjy =(LoginOtherAccount)Enum.Parse(AutoLoginPtjy.GetType(), ary_ptjy_login);
                }
                if (ary_rzrq_login.Length > 0)
                {
                    AutoLoginRzrq = (LoginOtherAccount)Enum.Parse(AutoLoginRzrq.GetType(), ary_rzrq_login);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller never sees it.
                Logger.Error("ImportConfig ERROR " + ex.ToString(),true);
            }
        }

        public override bool IsGuest()
        {
            // The prefix check is case-sensitive: "guest01" counts as a guest, but "Guest01" does
            // not unless the base test says so.
            return InputedUserName.StartsWith("guest") || base.IsGuest();
        }
    }
}
