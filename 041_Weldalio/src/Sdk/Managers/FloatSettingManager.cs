/*
 * Keeps the floating-item labels offered for futures and for stocks, and the subset chosen for
 * each. The static constructor fills the full lists first and then calls LoadLocalSetting, which
 * reads the choice from personal_center under "FloatSetting/Future" and "FloatSetting/Stock": the
 * value "all" selects the whole list, and anything else is read as comma-separated labels.
 * ResetFloatSetting selects every label again but writes nothing back to the settings.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk.Managers
{
    /// <summary>
    /// 浮动设置管理器
    /// </summary>
    public static class FloatSettingManager
    {
        /// <summary>
        /// The All lists are filled once by the static constructor; the Self lists hold the current
        /// selection and may be replaced by new list objects.
        /// </summary>
        public static List<string> AllFutureFloatItems;
        public static List<string> AllStockFloatItems;

        public static List<string> SelfFutureFloatItems;
        public static List<string> SelfStockFloatItems;

        static FloatSettingManager()
        {
            AllFutureFloatItems = new List<string>();
            AllStockFloatItems = new List<string>();
            SelfFutureFloatItems = new List<string>();
            SelfStockFloatItems = new List<string>();
            // The full lists must be filled before LoadLocalSetting, since an "all" setting copies
            // them.
            InitFutureFloatItems();
            InitStockFloatItems();
            LoadLocalSetting();
        }

        private static void InitFutureFloatItems()
        {
            AllFutureFloatItems.Add("数值");
            AllFutureFloatItems.Add("开盘");
            AllFutureFloatItems.Add("收盘");
            AllFutureFloatItems.Add("今结");
            AllFutureFloatItems.Add("最新");
            AllFutureFloatItems.Add("涨跌");
            AllFutureFloatItems.Add("涨幅");
            AllFutureFloatItems.Add("振幅");
            AllFutureFloatItems.Add("最高");
            AllFutureFloatItems.Add("最低");
            AllFutureFloatItems.Add("均价");
            AllFutureFloatItems.Add("持仓");
            AllFutureFloatItems.Add("日增仓");
            AllFutureFloatItems.Add("成交量");
            AllFutureFloatItems.Add("成交额");
        }

        private static void InitStockFloatItems()
        {
            AllStockFloatItems.Add("数值");
            AllStockFloatItems.Add("开盘");
            AllStockFloatItems.Add("收盘");
            AllStockFloatItems.Add("最新");
            AllStockFloatItems.Add("均价");
            AllStockFloatItems.Add("最高");
            AllStockFloatItems.Add("最低");
            AllStockFloatItems.Add("涨跌");
            AllStockFloatItems.Add("涨幅");
            AllStockFloatItems.Add("振幅");
            AllStockFloatItems.Add("成交量");
            AllStockFloatItems.Add("成交额");
            AllStockFloatItems.Add("换手率");
        }

        /// <summary>
        /// 加载本地配置
        /// </summary>
        public static void LoadLocalSetting()
        {
            // The old lists are cleared first; in the "all" case they are then replaced, so a
            // caller holding an old reference sees it empty.
            SelfFutureFloatItems.Clear();
            SelfStockFloatItems.Clear();
            var valStr = personal_center.instance.GetValue("FloatSetting/Future");
            // Compared exactly, so "All" is not taken as the whole list.
            if (valStr == "all")
            {
                SelfFutureFloatItems = new List<string>(AllFutureFloatItems);
            }
            else
            {
                // Reading stops at the first empty entry, e.g. "a,b,,c" selects only a and b, and
                // an empty setting selects nothing; labels are not checked against the full list.
                foreach (var val in valStr.Split(','))
                {
                    if (string.IsNullOrEmpty(val))
                    {
                        break;
                    }
                    SelfFutureFloatItems.Add(val);
                }
            }

            // Same reading for stocks: "all" copies AllStockFloatItems, and anything else is split
            // on commas up to the first empty entry.
            valStr = personal_center.instance.GetValue("FloatSetting/Stock");
            if (valStr == "all")
            {
                SelfStockFloatItems = new List<string>(AllStockFloatItems);
            }
            else
            {
                foreach (var val in valStr.Split(','))
                {
                    if (string.IsNullOrEmpty(val))
                    {
                        break;
                    }
                    SelfStockFloatItems.Add(val);
                }
            }
        }

        /// <summary>
        /// 重置为全部
        /// </summary>
        public static void ResetFloatSetting()
        {
            // Copies are taken so that later edits to a selection leave the full lists untouched.
            SelfFutureFloatItems = new List<string>(AllFutureFloatItems);
            SelfStockFloatItems = new List<string>(AllStockFloatItems);
        }
    }

}
