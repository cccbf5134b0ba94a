/*
 * Builds the trade account context menu: account entries sit at the top, followed by the
 * add-account item, a separator, an optional submenu of other order clients read from an ini file,
 * and two fixed command items. Account entries come from TradeAccountManger; each keeps its
 * AccountInfo in Tag and on click passes that account's XML to trade_commands.
 * AccountMenuItemsList records which entries were inserted so they can be removed and rebuilt, and
 * OtherMenuItemsList plays the same role for the ini-driven submenu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public partial class TradeAccountMenu : ContextMenu
    {

        /// <summary>
        /// Account entries currently in Items; Instance_AccountInfosChanged walks it to detach and
        /// remove them before a rebuild.
        /// </summary>
        public List<MenuItem> AccountMenuItemsList = new List<MenuItem>();

        public List<MenuItem> OtherMenuItemsList = new List<MenuItem>();

        /// <summary>
        /// Submenu parent; it enters Items only when the ini file yields at least one Name entry.
        /// </summary>
        private MenuItem OtherMenu = new MenuItem() { Header = "其他委托客户端" };
        public TradeAccountMenu(PageTag tag)
        {
            // Applies the default ContextMenu style through a resource reference, so a later
            // change to that resource restyles the menu.
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(ContextMenu));

            MenuItem add_account = new MenuItem();
            add_account.Header = "添加券商/账户";
            add_account.Click += delegate(object sender, RoutedEventArgs e)
            {
                trade_commands.instance.AddAccount();
            };
            this.Items.Add(add_account);

            var sp = new Separator();
            this.Items.Add(sp);
            InitOtherMenuItems();
            if(OtherMenuItemsList.Count > 0)
            {
                this.Items.Add(OtherMenu);
            }
            

            MenuItem monichaogu = new MenuItem();
            monichaogu.Header = "模拟炒股";
            monichaogu.Click += delegate(object sender, RoutedEventArgs e)
            {
                trade_commands.instance.monichaogu();
            };

            MenuItem weituoguanli = new MenuItem();
            weituoguanli.Header = "委托管理";
            weituoguanli.Click += delegate(object sender, RoutedEventArgs e)
            {
                trade_commands.instance.call_xia_dan(string.Empty, string.Empty, string.Empty);
            };

            this.Items.Add(monichaogu);
            this.Items.Add(weituoguanli);
            // Must run after the fixed items are added, because InitAccountMenuItems inserts at
            // index 0 and so places the accounts above them.
            InitAccountMenuItems(TradeAccountManger.instance.GetTradeAccountList());

            // Account entries are rebuilt on opening and whenever the account manager reports a
            // changed list while the menu is open.
            this.Opened += delegate(object sender, RoutedEventArgs e)
            {
                // Opening also refreshes immediately, since changes raised while the menu was
                // closed were not received.
                TradeAccountManger.instance.AccountInfosChanged += Instance_AccountInfosChanged;
                Instance_AccountInfosChanged(TradeAccountManger.instance.GetTradeAccountList());
            };
            this.Closed += delegate(object sender, RoutedEventArgs e)
            {
                TradeAccountManger.instance.AccountInfosChanged -= Instance_AccountInfosChanged;
            };
            

        }
        private void InitAccountMenuItems(List<AccountInfo> listinfos)
        {
            AccountMenuItemsList.Clear();
            // Walks the list backwards and inserts each item at index 0, so the final order
            // matches listinfos: for [A, B, C], C goes in first, then B above it, then A on top.
            for(int x=listinfos.Count-1;x>=0;x--)
            {
                AccountInfo info = listinfos[x];
                MenuItem item = new MenuItem();
                
                // Header is the broker name (empty if null), then "- " and the username, or the
                // account when the username is empty; e.g. broker X with username u gives "X- u",
                // and with neither set just "X".
                string header = info.qsname??"";
                
                LogHelper.Quote.LogInfo("qsname="+info.qsname);
                
                if (!string.IsNullOrEmpty(info.username))
                {
                    header += "- " + info.username;
                }
                else if (!string.IsNullOrEmpty(info.account))
                {
                    header += "- " + info.account;
                }
                item.Header = header;
                item.Tag = info;
                item.Click += WeiTuoMenu_Click;
                this.Items.Insert(0, item);
                AccountMenuItemsList.Add(item);
            }
        }

        private void InitOtherMenuItems()
        {
            OtherMenu.Items.Clear();
            OtherMenuItemsList.Clear();
            // Points to a transaction folder one level above the application's base directory.
            string file_name = AppDomain.CurrentDomain.BaseDirectory + "..\\transaction\\" + "WeituoNew.ini";
            var m_dictionary = ini_file.GetPrivateProfileIniDictionary(file_name);
            if(m_dictionary.Count > 0)
            {
                // Each section that has a Name key contributes one submenu item titled with its
                // value; other keys are ignored.
                foreach (var item in m_dictionary)
                {
                    foreach(var pair in item.Value)
                    {
                        if(pair.Key == "Name")
                        {
                            MenuItem subitem = new MenuItem() { Header = pair.Value };
                            OtherMenu.Items.Add(subitem);
                            OtherMenuItemsList.Add(subitem);
                            subitem.Click += Menitem_Click;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clicking an other-client entry reloads the ini file and rebuilds the submenu: handlers
        /// on the discarded items are detached first, then OtherMenu is removed when no entries
        /// remain, or reinserted if it is missing.
        /// </summary>
        private void Menitem_Click(object sender, RoutedEventArgs e)
        {
            foreach(var item in OtherMenuItemsList)
            {
                item.Click -= Menitem_Click;
            }
            InitOtherMenuItems();
            if(OtherMenuItemsList.Count <=0 && this.Items.Contains(OtherMenu))
            {
                this.Items.Remove(OtherMenu);
            }
            else
            {
                if(!this.Items.Contains(OtherMenu))
                {
                    // Count-2 places OtherMenu above the last two fixed command items, e.g. with 5
                    // items it goes at index 3; clamped to 0 for menus shorter than two items.
                    int insert_index = this.Items.Count-2;
                    insert_index = insert_index < 0 ? 0 : insert_index;
                    this.Items.Insert(insert_index, OtherMenu);
                }
            }

        }

        private void WeiTuoMenu_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the AccountInfo set in InitAccountMenuItems; the null check skips any item
            // whose Tag is something else.
            AccountInfo info = (sender as MenuItem).Tag as AccountInfo;
            if(info != null)
            {
                trade_commands.instance.WeiTuoMenu("weituo_menu", info.GetAccountStringXml());
            }
            
        }

        private void Instance_AccountInfosChanged(List<AccountInfo> listinfos)
        {
            // Each old entry loses its handler and leaves Items before InitAccountMenuItems clears
            // the tracking list; otherwise the old entries would stay visible beside the new ones.
            foreach(var item in AccountMenuItemsList)
            {
                item.Click -= WeiTuoMenu_Click;
                if(this.Items.Contains(item))
                {
                    this.Items.Remove(item);
                }
            }

            LogHelper.Quote.LogInfo(string.Format("开始刷新菜单={0}",listinfos.Count));
            InitAccountMenuItems(listinfos);
            LogHelper.Quote.LogInfo("刷新完毕");
        }
    }
}
