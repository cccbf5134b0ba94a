using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Orders commands for one query. An exact name match comes first. Next comes the position of
    /// the query in the string from Pinyin.GetFirstLetters, compared case-insensitively, with the
    /// earlier position first. Last, the shorter such string comes first.
    /// </summary>
    public class IwencaiCommandComparer : IComparer<IwencaiCommand>
    {
        /// <summary>
        /// The provider passes the query already uppercased, so the exact-name test compares names
        /// against the uppercased text.
        /// </summary>
        private string _expr = "";
        public IwencaiCommandComparer(string expr)
        {
            _expr = expr;
        }

        public virtual int Compare(IwencaiCommand x, IwencaiCommand y)
        {
            // Both sides are checked for an exact name match. A command equal to the query ranks first
            // regardless of its initials.
            if(x._name == _expr || y._name == _expr)
            {
                // Two commands with the same name compare equal.
                return x._name == y._name ? 0 : (x._name == _expr ? -1 : 1);
            }
            string pinyin_x = Weldalio.Core.Protocols.Pinyin.GetFirstLetters(x._name);
            string pinyin_y = Weldalio.Core.Protocols.Pinyin.GetFirstLetters(y._name);
            // Example: for query "AB", letters "ABC" (index 0) sort before "XABC" (index 1).
            if (pinyin_x.IndexOf(_expr, StringComparison.OrdinalIgnoreCase) < pinyin_y.IndexOf(_expr, StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }
            else if (pinyin_x.IndexOf(_expr, StringComparison.OrdinalIgnoreCase) == pinyin_y.IndexOf(_expr, StringComparison.OrdinalIgnoreCase))
            {
                // On equal positions, "AB" sorts before "ABD"; equal lengths return 0, and
                // List.Sort is unstable, so tied commands may come out in either order.
                if (pinyin_x.Length < pinyin_y.Length)
                {
                    return -1;
                }
                else
                {
                    return pinyin_x.Length > pinyin_y.Length ? 1 : 0;
                }
            }
            else
            {
                return 1;
            }
        }
    }
    /// <summary>
    /// Keeps a fixed in-memory catalog of named function commands. Each command is indexed by
    /// display name and by its Pinyin.GetFirstLetters string, and some also by a quick key and a
    /// special key. The first get_Iwencai_command call loads the catalog. Each call collects
    /// commands whose catalog key contains the uppercased query, plus exact quick-key and
    /// special-key hits. It removes duplicates by name and sorts them with IwencaiCommandComparer.
    /// One lock guards all dictionaries, and a static instance shares a single catalog among its
    /// users.
    /// </summary>
    public class local_function_command_provider
    {
        /// <summary>
        /// Guards every dictionary and m_temp_index; the lock is re-entrant, so loading and add_dic
        /// can take it again while get_Iwencai_command holds it.
        /// </summary>
        private object _sync = new Object();
        /// <summary>
        /// Keys are display names, letter strings and the "ZXG" alias, so one command can sit under
        /// several keys; null means the catalog is not loaded yet.
        /// </summary>
        private Dictionary<string, IwencaiCommand> _cached_command_dic = null;
        /// <summary>
        /// Matched only by exact, case-sensitive key.
        /// </summary>
        private Dictionary<string, IwencaiCommand> _quick_command_dic = null;
        /// <summary>
        /// Also matched by exact key; a later command with the same special key replaces the
        /// earlier one.
        /// </summary>
        private Dictionary<string, IwencaiCommand> _specail_command_dic = null;
        /// <summary>
        /// The key must not be null, since ToUpper is called on it. An empty key matches every
        /// catalog key and so returns the whole catalog.
        /// </summary>
        public List<IwencaiCommand> get_Iwencai_command(string key)
        {
            lock (_sync)
            {
                List<IwencaiCommand> command_list = new List<IwencaiCommand>();
                // Keyed by command name, because one command is reached through both its name and
                // its letter keys and must be listed once.
                Dictionary<string, IwencaiCommand> dic = new Dictionary<string, IwencaiCommand>();
                if (_cached_command_dic == null)
                {
                    load_Iwencai_command();
                }

                foreach (var item in _cached_command_dic)
                {
                    // Example: "zxg" becomes "ZXG", which hits the alias key and adds 自选股.
                    if (item.Key.IndexOf(key.ToUpper()) >= 0)
                    {
                        dic[item.Value._name] = item.Value;
                    }
                }

                IwencaiCommand command = null;
                // Quick and special lookups use the key as typed, not uppercased, so "f10" finds
                // 个股资料 and "F10" does not.
                if (_quick_command_dic.TryGetValue(key, out command) == true)
                {
                    dic[command._name] = command;
                }
                command = null ;
                if (_specail_command_dic.TryGetValue(key, out command) == true)
                {
                    dic[command._name] = command;
                }
                foreach (var item in dic)
                {
                    command_list.Add(item.Value);
                }
                // Sorting uses the same uppercased key as the matching above.
                command_list.Sort(new IwencaiCommandComparer(key.ToUpper()));
                return command_list;
            }
        }
        /// <summary>
        /// Rebuilds all three dictionaries from scratch. Order matters: a command whose letter
        /// string is already taken is stored under a suffixed key. Page entries carry a pageid
        /// parameter, and command entries carry a CommandId parameter.
        /// </summary>
        private void load_Iwencai_command()
        {
            lock (_sync)
            {
                _cached_command_dic = new Dictionary<string, IwencaiCommand>();
                _quick_command_dic = new Dictionary<string, IwencaiCommand>();
                _specail_command_dic = new Dictionary<string, IwencaiCommand>();
                IwencaiCommand command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "FAVORITE_STOCK_PAGE_TYPE";
                add_dic("自选股", "06", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "RECENT_STOCK_PAGE_TYPE";
                add_dic("最近浏览", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "HOT_BLOCK_PAGE_TYPE";
                add_dic("板块热点", "94", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "LIST_IMPORTANT_INDEX_PAGE_HK_TYPE";
                add_dic("重要指数", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "LIST_INDEX_PAGE_TYPE";
                add_dic("沪深指数", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "hsa_list_id";
                add_dic("沪深A股", "60", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "usha_list_id";
                add_dic("沪市A股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "usza_list_id";
                add_dic("深市A股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "small_market_list_id";
                add_dic("中小板", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "gem_board_id";
                add_dic("创业板", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "hs_index_future";
                add_dic("股指期货", "", "gzqh", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "hs_jalsavan_fund";
                add_dic("同花顺基金", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "risk_warning_board_id";
                add_dic("风险警示", "", "st", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "compare_sh_hk";
                add_dic("中港对比", "", "ah", command);
                // add special
                _specail_command_dic.Add( "a+h" , command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "sh_stocks_through_page";
                add_dic("沪股通", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "hk_stocks_through_page";
                add_dic("港股通", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "all_hk_stock_page";
                add_dic("港股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "all_usa_stock";
                add_dic("美股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "hk_info";
                add_dic("港股资讯", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "famous_usa_stock";
                add_dic("知名美股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_top_news";
                add_dic("财经头条", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_company_news";
                add_dic("公司新闻", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_24_hours";
                add_dic("24小时滚动", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_jiepan_list";
                add_dic("解盘列表", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_new_stock_helper";
                add_dic("新股申购指南", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "WEB_CODE_LINKE_PAGE_TYPE";
                add_dic("问财选股", "", "xg", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.page };
                command._params["pageid"] = "IWENCAI_HELP_SELECTED_PAGE_TYPE";
                // Reuses special key "xg", so special lookup "xg" now returns 智能选股 instead of
                // 问财选股; both still match through the catalog.
                add_dic("智能选股", "", "xg", command);


                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "panmian_analyze";
                add_dic("盘面分析", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "stock_infomation";
                // The quick key is lowercase, so only a lowercase query hits it exactly.
                add_dic("个股资料", "f10", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "stock_analyze";
                add_dic("诊股", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "stock_watch_assist";
                add_dic("盯盘助手", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "lgt_function";
                add_dic("论股堂", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "stock_diary";
                add_dic("股市日记", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "trade_function";
                add_dic("交易", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_helper";
                add_dic("使用帮助", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "stock_forum";
                add_dic("圈子论坛", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "about_box";
                add_dic("关于", "", "", command);

                command = new IwencaiCommand() { _datatype = IwencaiCommandType.command };
                command._params["CommandId"] = "web_feedback";
                add_dic("反馈", "", "", command);
            }

        }

        /// <summary>
        /// Sets the command's name and registers it under the name, the non-empty quick and special
        /// keys, and one letter key. Example: if letter string "AB" is already a key, the command
        /// goes under "AB" plus (m_temp_index + 1), which is "AB1" while m_temp_index is 0.
        /// </summary>
        private void add_dic(string name, string quick_key,string special_key, IwencaiCommand command)
        {
            lock (_sync)
            {
                command._name = name;
                _cached_command_dic[name] = command;
                if (string.IsNullOrEmpty(quick_key) == false)
                {
                    _quick_command_dic[quick_key] = command;
                }
                if (string.IsNullOrEmpty(special_key) == false)
                {
                    _specail_command_dic[special_key] = command;
                }
                // 自选股 gets the fixed alias "ZXG" and returns early, so no letter string is
                // computed for it.
                if (name == "自选股")
                {
                    _cached_command_dic["ZXG"] = command;
                    return;
                }
                string t = Weldalio.Core.Protocols.Pinyin.GetFirstLetters(name);
                if (_cached_command_dic.ContainsKey(t))
                {
                    _cached_command_dic[t + (m_temp_index + 1).ToString()] = command;
                }
                else
                {
                    _cached_command_dic[t] = command;
                }

                
            }
        }
        /// <summary>
        /// Base of the numeric suffix used for colliding letter keys.
        /// </summary>
        int m_temp_index = 0;
        /// <summary>
        /// Built at type initialization; every caller that uses it shares one lazily loaded
        /// catalog.
        /// </summary>
        public static local_function_command_provider instance = new local_function_command_provider();
    }
}
