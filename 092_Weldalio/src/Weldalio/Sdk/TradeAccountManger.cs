/*
 * Keeps the trade accounts that are read from a per-user XML file and replaces that file with
 * supplied XML. All access goes through one lazily created instance. GetTradeAccountList clears
 * and refills AccountList from the file, then raises the context's loaded event. SaveTradeAccount
 * parses the new XML, rewrites the file and reloads it. It then raises its own change event and
 * the context's change event. The context's interface sees the same accounts as converted copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Weldalio.Util;
using Jalsavan.Sdk;
namespace Weldalio.Sdk
{
    public class TradeAccountManger : Weldalio.Context.Misc.ITradeDataManager
    {
        protected static TradeAccountManger _magger;
        /// <summary>
        /// The instance is created on first read. The constructor is protected, so other code must
        /// use this property or subclass.
        /// </summary>
        public static TradeAccountManger instance
        {
            get
            {
                if (_magger == null)
                {
                    _magger = new TradeAccountManger();
                }
                return _magger;
            }
        }
        /// <summary>
        /// The path is fixed when the instance is created, from the entry assembly's folder and the
        /// current token's account. A later change of account does not move it.
        /// </summary>
        private string accountMenupath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "users", NewProtocol.CurrentToken.Info.Account, "config", "accountMenu.xml");
        /// <summary>The account menu file (the trade client reads whether one is kept).</summary>
        public string AccountMenupath => accountMenupath;
        public event AccountInfosChangedHandler AccountInfosChanged;
        public delegate void AccountInfosChangedHandler(List<global::AccountInfo> listinfos);
        /// <summary>
        /// This is always the same list object. Each read clears and refills it in place, so any
        /// list a caller holds changes too.
        /// </summary>
        public List<global::AccountInfo> AccountList { get; private set; } = new List<global::AccountInfo>();
        protected TradeAccountManger()
        {
        }

        /// <summary>
        /// Whether a trading client (Xiadan) that announced its window is logged in; a product may
        /// read its own trading accounts instead.
        /// </summary>
        public virtual bool IsTradeAccountLogin => XiaDanHelper.list_hWndLogin.Any(login => login.ExeName == XiaDanHelper.xidanName && login.is_login);

        // The context's view (ITradeDataManager) of the same accounts, in its own AccountInfo class.
        Weldalio.Context.Misc.ITradeDataManager.AccountInfosChangedHandler contextAccountsChanged, contextAccountsLoaded;

        /// <summary>
        /// Context subscribers are kept in their own delegate fields, apart from the public
        /// AccountInfosChanged.
        /// </summary>
        event Weldalio.Context.Misc.ITradeDataManager.AccountInfosChangedHandler Weldalio.Context.Misc.ITradeDataManager.AccountInfosChanged
        {
            add => contextAccountsChanged += value;
            remove => contextAccountsChanged -= value;
        }

        /// <summary>Raised each time the account list has been read from the file.</summary>
        event Weldalio.Context.Misc.ITradeDataManager.AccountInfosChangedHandler Weldalio.Context.Misc.ITradeDataManager.AccountLoaded
        {
            add => contextAccountsLoaded += value;
            remove => contextAccountsLoaded -= value;
        }

        /// <summary>
        /// Each read builds a new converted list, so changes to that list never reach AccountList.
        /// </summary>
        List<Weldalio.Context.Misc.AccountInfo> Weldalio.Context.Misc.ITradeDataManager.AccountList => ToContextAccounts(AccountList);

        /// <summary>
        /// Copies the fields one by one from the lowercase fields of the global class into the
        /// PascalCase properties of the context class.
        /// </summary>
        static List<Weldalio.Context.Misc.AccountInfo> ToContextAccounts(List<global::AccountInfo> accounts)
        {
            return accounts.Select(a => new Weldalio.Context.Misc.AccountInfo
            {
                Account = a.account, Accounttype = a.accounttype, Cursel = a.cursel, Drawsel = a.drawsel, Lastsel = a.lastsel, Pwd = a.pwd,
                Qsid = a.qsid, Qsname = a.qsname, Rzrqtype = a.rzrqtype, Status = a.status, Usekey = a.usekey, Username = a.username, Yybrid = a.yybrid,
            }).ToList();
        }
        /// <summary>
        /// This returns the first account whose qsid is "356" through the ref argument. If the list
        /// is empty or nothing matches, the argument is left unchanged and the method returns
        /// false.
        /// </summary>
        public bool GetTradeMoNiAccount(ref global::AccountInfo MoNiInfo)
        {
            if (AccountList.Count > 0)
            {
                global::AccountInfo accountInfo = AccountList.Find((global::AccountInfo item) => item.qsid == "356");
                if (accountInfo != null)
                {
                    MoNiInfo = accountInfo;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The account selected in the trade client: the last loaded one whose cursel is "1" (the
        /// value the trade hot key and title bar look for), null when none is.
        /// </summary>
        public global::AccountInfo GetCurrentSelectedAccount()
        {
            return AccountList.LastOrDefault(item => item.cursel == "1");
        }

        /// <summary>
        /// It returns AccountList itself, while loaded subscribers get a converted copy.
        /// </summary>
        public List<global::AccountInfo> GetTradeAccountList()
        {
            var accounts = ReadTradeAccountList();
            contextAccountsLoaded?.Invoke(ToContextAccounts(accounts));
            return accounts;
        }

        List<global::AccountInfo> ReadTradeAccountList()
        {
            // The list is cleared first. A missing file, or one that XElement cannot load,
            // therefore gives an empty list.
            AccountList.Clear();
            if (File.Exists(accountMenupath))
            {
                try
                {
                    XElement xElement = XElement.Load(accountMenupath);
                    foreach (XElement item in xElement.Elements("item"))
                    {
                        try
                        {
                            // Attribute returns null for a missing attribute, so reading its Value
                            // throws. The inner catch then skips only that item, and the other
                            // items still load.
                            global::AccountInfo accountInfo = new global::AccountInfo(item.Attribute("account").Value, item.Attribute("accounttype").Value, item.Attribute("cursel").Value, item.Attribute("drawsel").Value, item.Attribute("lastsel").Value, item.Attribute("pwd").Value, item.Attribute("qsid").Value, item.Attribute("qsname").Value, item.Attribute("rzrqtype").Value, item.Attribute("status").Value, item.Attribute("usekey").Value, item.Attribute("username").Value, item.Attribute("yybrid").Value);
                            // Contains uses AccountInfo's own equality, so that class decides what
                            // counts as a duplicate.
                            if (!AccountList.Contains(accountInfo))
                            {
                                AccountList.Add(accountInfo);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    return AccountList;
                }
            }
            return AccountList;
        }
        public void SaveTradeAccount(string xmldata)
        {
            // Only the length is logged, and null is logged as 0.
            LogHelper.Quote.LogInfo("xmldata length=" + (xmldata == null ? 0 : xmldata.Length));
            try
            {
                // xmldata is parsed before the old file is deleted. Invalid or null data leaves the
                // old file in place, and no event is raised.
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmldata);
                if (File.Exists(accountMenupath))
                {
                    File.Delete(accountMenupath);
                }
                LogHelper.Quote.LogInfo("删除" + accountMenupath + "文件");
                xmlDocument.Save(accountMenupath);
                // Reloading here raises the context's loaded event first. The public change event
                // then gets AccountList itself, and the context change event gets a converted
                // copy.
                var accounts = GetTradeAccountList();
                this.AccountInfosChanged?.Invoke(accounts);
                contextAccountsChanged?.Invoke(ToContextAccounts(accounts));
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed here. That covers parsing, deleting, saving,
                // reloading, or an exception thrown by a subscriber, which also stops any later
                // events.
                LogHelper.Quote.LogInfo(ex.ToString());
            }
        }
    }
}
