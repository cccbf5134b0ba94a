/*
 * Defines the nested data types used by the big-trade analysis control. Trade records are parsed
 * from and written to comma-separated text, and record lists are parsed from pipe-separated text,
 * always with the invariant culture. A comparer orders records by traded amount, largest first.
 * There is also a time/money/price point. A keyboard elf result row shows a security's code, name
 * and market, and hands clicks back to the owning control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using WeldalioWarnSdk;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using Weldalio.Sdk.StockWarn;
using System.Windows.Media.Animation;
using Color = System.Windows.Media.Color;
using Weldalio.Core.Interfaces;

namespace Weldalio.Widgets
{
    /// <summary>
    /// NewBigTradeAnlysis.xaml 的交互逻辑
    /// </summary>
    public partial class NewBigTradeAnlysis : UserControl, INewThemeColorChangedInterface
    {
        #region 数据类型

        private partial class every_trade_struct
        {
            /// <summary>
            /// Starts the buy and sell volume and money totals at zero.
            /// </summary>
            public every_trade_struct()
            {
                buy_vol = 0;
                buy_money = 0;
                sell_vol = 0;
                sell_money = 0;
            }
        }

        public class data_struct
        {
            public data_struct(double pr, double vo, double volc, double trade_time)
            {
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
            }
            public double price;
            public double vol;
            public double volclass;
            public double time;

            /// <summary>
            /// Returns null, not an empty list, for null or empty input. Empty segments are
            /// skipped, so "a||b" parses only "a" and "b". A non-empty segment that fails to parse
            /// is added as a null entry.
            /// </summary>
            public static List<NewBigTradeAnlysis.data_struct> FromHuaCodeStringList(string value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }
                string[] itemStrings = value.Split('|');
                List<NewBigTradeAnlysis.data_struct> result = new List<NewBigTradeAnlysis.data_struct>();
                foreach (string item in itemStrings)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        result.Add(NewBigTradeAnlysis.data_struct.FromHuaCodeString(item));
                    }
                }
                return result;
            }
            /// <summary>
            /// Needs at least four comma-separated fields, read as price, vol, volclass and time;
            /// any extra fields are ignored. If any of the first four fails to parse, null is
            /// returned. For example, "10.5,200,1,93000" gives price 10.5, vol 200, volclass 1 and
            /// time 93000.
            /// </summary>
            public static data_struct FromHuaCodeString(string value)
            {
                string[] element_strings = value.Split(',');
                double price, vol, vol_type, time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (element_strings.Length >= 4 &&
                    double.TryParse(element_strings[0], st, ci, out price) &&
                    double.TryParse(element_strings[1], st, ci, out vol) &&
                    double.TryParse(element_strings[2], st, ci, out vol_type) &&
                    double.TryParse(element_strings[3], st, ci, out time)
                    )
                {
                    return new data_struct(price, vol, vol_type, time);
                }
                return null;
            }

            public string ToHuaCodeString()
            {
                // Fields are written in the order FromHuaCodeString reads them. Price is fixed to
                // two decimals, so 10.456 is written as "10.46". The other fields use default
                // invariant formatting.
                return String.Join(",", price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture), time.ToString(CultureInfo.InvariantCulture));
            }
        }

        public class per_trade_data_struct
        {
            /// <summary>
            /// The list is stored exactly as passed, replacing the field initializer's empty list.
            /// When built by FromHuaCodeString it can be null.
            /// </summary>
            public per_trade_data_struct(double mo, double pr, double vo, double volc, double trade_time, List<data_struct> list)
            {
                money = mo;
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
                list_money = list;
            }
            public double money;
            public double price;
            public double vol;
            public double volclass;
            public double time;
            public List<data_struct> list_money = new List<data_struct>();

            /// <summary>
            /// The first string carries five fields: money, price, vol, volclass and time. Nested
            /// records come from the second, pipe-separated string, so an empty second string
            /// leaves list_money null. If any of the five fields is missing or unparseable, the
            /// method returns null without parsing the nested string.
            /// </summary>
            public static per_trade_data_struct FromHuaCodeString(string value, string data_struct_value)
            {
                string[] element_strings = value.Split(',');
                double money, price, vol, vol_type, time = 0;
                var st = NumberStyles.Float | NumberStyles.AllowThousands;
                var ci = CultureInfo.InvariantCulture;
                if (element_strings.Length >= 5 && double.TryParse(element_strings[0], st, ci, out money) &&
                    double.TryParse(element_strings[1], st, ci, out price) &&
                    double.TryParse(element_strings[2], st, ci, out vol) &&
                    double.TryParse(element_strings[3], st, ci, out vol_type) &&
                    double.TryParse(element_strings[4], st, ci, out time)
                    )
                {
                    return new per_trade_data_struct(money, price, vol, vol_type, time, data_struct.FromHuaCodeStringList(data_struct_value));
                }
                return null;
            }



            /// <summary>
            /// Writes only the five scalar fields, matching the first argument of
            /// FromHuaCodeString. list_money is not included in the output.
            /// </summary>
            public string ToHuaCodeString()
            {
                return String.Join(",", money.ToString(CultureInfo.InvariantCulture), price.ToString("F2", CultureInfo.InvariantCulture), vol.ToString(CultureInfo.InvariantCulture), volclass.ToString(CultureInfo.InvariantCulture), time.ToString(CultureInfo.InvariantCulture));
            }
        }

        public enum ImageType
        {
            Right,
            Left,
        }
        #endregion // 数据类型

        #region 排序

        /// <summary>
        /// Orders records by price times vol, descending. For example, 10 × 300 = 3000 sorts before
        /// 20 × 100 = 2000. Equal products compare as 0, so their relative order is left to the
        /// sort algorithm.
        /// </summary>
        public class double_max_to_min_comparer : IComparer<data_struct>
        {
            public int Compare(data_struct x, data_struct y)
            {
                double mon_x = x.price * x.vol;
                double mon_y = y.price * y.vol;

                if (mon_x > mon_y)
                {
                    return -1;
                }
                else if (mon_x == mon_y)
                {
                    return 0;
                }
                return 1;
            }
        }
        #endregion // 排序

        /// <summary>
        /// Pairs a timestamp with a money amount and a price.
        /// </summary>
        public class struct_time_to_value
        {
            public struct_time_to_value(DateTime ti, double mo, double pr)
            {
                time = ti;
                money = mo;
                price = pr;
            }

            public DateTime time;
            public double money;
            public double price;
        }


        #region 键盘精灵界面


        /// <summary>
        /// One result row of the keyboard elf list, laid out as code, name and market.
        /// </summary>
        public class WarnKeyboardElfItem : UserControl
        {
            /// <summary>
            /// Static, so the row height is shared by every item.
            /// </summary>
            public static double RowHight = 20;

            private TextBlock code_text = new TextBlock() { Width = 64 };
            private ShowTipTextBlock name_text = new ShowTipTextBlock() { Width = 90 };
            public TextBlock market_text = new TextBlock() { Width = 45 };

            private DockPanel format_panel = new DockPanel() { LastChildFill = false };
            /// <summary>
            /// Code and name dock left in that order, and market docks right. LastChildFill is
            /// false so the market text keeps its width at the right edge instead of stretching. A
            /// left click passes this item to the parent's on_result_item_click.
            /// </summary>
            public WarnKeyboardElfItem(NewBigTradeAnlysis parent_control)
            {
                Padding = new Thickness(2, 2, 0, 0);
                DockPanel.SetDock(code_text, Dock.Left);
                format_panel.Children.Add(code_text);
                DockPanel.SetDock(name_text, Dock.Left);
                format_panel.Children.Add(name_text);
                DockPanel.SetDock(market_text, Dock.Right);
                format_panel.Children.Add(market_text);
                Content = format_panel;

                this.MouseLeftButtonDown += (sender, e) =>
                {
                    parent_control.on_result_item_click(this);
                };
            }

            private CodeListItem _code_item;
            public CodeListItem code_item
            {
                get
                {
                    return _code_item;
                }
                set
                {
                    // The value is dereferenced right away, so it must not be null. The code uses
                    // code_display, and the name goes through the current-language lookup. The
                    // market text comes from a Security built from market_str and code, named
                    // using market_display.
                    _code_item = value;
                    code_text.Text = value.code_display;
                    name_text.Text = Languages.GetCurrentLanguageText(value.name, true);
                    Weldalio.Core.Security temp_sec = new Weldalio.Core.Security(value.market_str, value.code);
                    market_text.Text = temp_sec.GetMarketName(value.market_display);
                }
            }
        }

        /// <summary>
        /// Adds no members to ListBoxItem.
        /// </summary>
        public class KeyboardElfListBoxItem : ListBoxItem
        {

        }

        #endregion // 键盘精灵界面
    }
}
