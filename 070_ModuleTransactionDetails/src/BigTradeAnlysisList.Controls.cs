/*
 * Holds the nested helper types of the big-trade list control. These are a value converter that
 * turns an expand_info into a one-line expand_label note, the plain records that carry trades from
 * the detail feed into grouped blocks and table rows, a comparer that orders trades by money, and
 * the row control of the code-search popup. The grouping code in the other part fills data_struct
 * and per_trade_data_struct, sorts each block's pieces with double_max_to_min_comparer and builds
 * expand_info from them. SpecialConvert reads that expand_info together with the switches shared
 * through check_menu_instance, and WarnKeyboardElfItem rows call back into the owning control when
 * clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations;
using Weldalio.Sdk;

using System.Windows.Data;
using System.Globalization;
using Weldalio.Sdk.Controls;



namespace Module.TransactionDetails
{
    public partial class BigTradeAnlysisList : UserControl
    {
     
        #region Binding Convert
        public class SpecialConvert : IValueConverter
        {
            /// <summary>
            /// Builds the note label from the pieces list, whose entries pair a money amount with a
            /// class value; out_put_data fills it largest first. An expand_info with no pieces and
            /// neither limit flag yields an empty string instead of a control.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {          
                var inf = value as expand_info;
                if (inf == null || (inf.list_moneys_to_class.Count==0&&inf.is_upper_limit==false&&inf.is_lower_limit==false))
                {
                    return "";
                }
              
                expand_label panel_str = new expand_label();
                List<string> show_strs = new List<string>();
                     
                // Prefix put in front of every amount line. It is set only when the first, largest
                // piece matches the limit side: upper limit with class 1, or lower limit with
                // class 5.
                string tmp = "";
                // With the board switch on, a block at a limit price gets either the limit prefix
                // on each amount line or a separate leading entry; with the switch off no limit
                // text is added at all.
                if (check_menu_instance.get_instance().Option_DaBan)
                {
                    if (inf.list_moneys_to_class.Count > 0)
                    {
                        if (inf.is_upper_limit)
                        {
                            if (inf.list_moneys_to_class[0].Value == 1)
                            {
                                tmp = "(涨停)";
                            }
                            else
                            {
                                show_strs.Add("打板资金");
                            }
                        }
                        else if (inf.is_lower_limit && inf.list_moneys_to_class[0].Value == 5)
                        {
                            tmp = "(跌停)";
                        }
                    }
                    else if(inf.is_upper_limit)
                    {
                        if (inf.is_sell)
                        {
                            show_strs.Add("(涨停)");
                        }
                        else
                        {
                            show_strs.Add("打板资金");
                        }
                    }
                    else if (inf.is_lower_limit&&inf.is_sell==false)
                    {
                        show_strs.Add("(跌停)");
                    }     
                }              
                // Class 1 pieces need Option_Buy and every other class needs Option_Sell. Amounts
                // are shown in ten-thousands with no decimals and padded to four characters, so a
                // key of 3,456,000 becomes 345.6, prints as "346" and pads to " 346".
                foreach (var one in inf.list_moneys_to_class)
                {
                    if (one.Value == 1)
                    {
                        if (check_menu_instance.get_instance().Option_Buy)
                        {
                            show_strs.Add(tmp + "被动买入" + (one.Key / 10000.0).ToString("F0").PadLeft(4) + "万元");
                        }
                      
                    }
                    else
                    {
                        if (check_menu_instance.get_instance().Option_Sell)
                        {
                                   show_strs.Add(tmp + "被动卖出" + (one.Key / 10000.0).ToString("F0").PadLeft(4) + "万元");
                        }
                      
                    }
                }
                // Zero entries give an empty label; one entry is shown inline; two or more show
                // the first inline while the whole list goes to list_show_text and the right part
                // becomes visible.
                if (show_strs.Count == 0)
                {
                    panel_str.Left_expand.Content ="";
                    panel_str.right_expand.Visibility = System.Windows.Visibility.Collapsed;
                   
                }
                else if (show_strs.Count == 1)
                {
                    panel_str.Left_expand.Content = "  " + show_strs[0];
                    panel_str.right_expand.Visibility = System.Windows.Visibility.Collapsed;
                 
                }
                else
                {
                    panel_str.Left_expand.Content = "  " + show_strs[0];
                    panel_str.list_show_text = show_strs;
                    panel_str.right_expand.Visibility = System.Windows.Visibility.Visible;        
                }
                // The label gets the same fixed 175 by 18 size whatever the length of its text.
                panel_str.Width = 175;
                panel_str.Height = 18;
                panel_str.Margin=new Thickness (0);
                panel_str.VerticalAlignment = VerticalAlignment.Top;
                panel_str.HorizontalAlignment = HorizontalAlignment.Left;              
                return panel_str;
            }

            /// <summary>
            /// One-way converter: converting back always throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
      
        /// <summary>
        /// Display state of one block: whether its price equals the upper or lower limit, its
        /// qualifying pieces as (money, class) pairs, and a sell flag taken from the class of its
        /// last piece.
        /// </summary>
        public class expand_info
        {
            public bool is_upper_limit = false;
            public bool is_lower_limit = false;
            public List<KeyValuePair<double,int>> list_moneys_to_class = new List<KeyValuePair<double, int>>();
            public bool is_sell = false;
        }
        public class BigTradeTableClass
        {
            [Display(Name = "时间")]
            public string time {get;set;}

            [Display(Name="方向")]
            public string fang_xiang{get;set;}

            [Display(Name="金额")]
            public string money {get;set;}

            /// <summary>
            /// Only the time, direction and money texts are stored; the remaining two arguments are
            /// accepted and dropped.
            /// </summary>
            public BigTradeTableClass(string ti, string fx, string mo, string av, expand_info inf)
            {
                time = ti;
                fang_xiang = fx;
                money = mo;
            }

        }
    
        /// <summary>
        /// Volume and money pair; the parameterless form starts both at zero.
        /// </summary>
        class every_trade_struct
        {
            public double vol;
            public double money;
            public every_trade_struct(double vo, double mo)
            {
                vol = vo;
                money = mo;
            }

            public every_trade_struct()
            {
                vol = 0;
                money = 0;
            }
        }
     
        /// <summary>
        /// One trade from the detail feed. The feed handlers pass the record's Item1 value as the
        /// fourth argument, so time holds that value while the sorted-list key holds the date_time
        /// field.
        /// </summary>
        public class data_struct
        {
            public double price;
            public double vol;
            public double volclass;
            public double time;
            public data_struct(double pr, double vo, double volc, double trade_time)
            {
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
            }
        }

        /// <summary>
        /// A block of trades grouped by key continuity: summed money and volume, the class, the
        /// price and stored time of its last trade, and the list of its single trades.
        /// </summary>
        public class per_trade_data_struct
        {
            public double money;
            public double price;
            public double vol;
            public double volclass;
            public double time;
           public List<data_struct> list_money = new List<data_struct>();

            public per_trade_data_struct(double mo, double pr, double vo, double volc, double trade_time, List<data_struct> list)
            {
                money = mo;
                price = pr;
                vol = vo;
                volclass = volc;
                time = trade_time;
                list_money = list;
            }
        }

        /// <summary>
        /// Orders trades by price times volume, largest first. Comparing 10.00 × 2,000 = 20,000
        /// with 5.00 × 5,000 = 25,000 returns 1, so the second sorts ahead. Equal amounts return 0,
        /// and List.Sort may then leave them in either order.
        /// </summary>
        public class double_max_to_min_comparer : IComparer<data_struct>
        {
            public virtual int Compare(data_struct x, data_struct y)
            {
               double first=x.price *x.vol;
               double sec = y.price * y.vol;
                if(first>sec)
                {
                    return -1;
                }
                else if(first==sec)
                {
                    return 0;
                }
                
              return 1;
              
            }
        }
       
        public class struct_time_to_value
        {
            public System.DateTime time;
            public double money;
            public double price;
            public struct_time_to_value(System.DateTime ti, double mo, double pr)
            {
                time = ti;
                money = mo;
                price=pr;
            }
        }
  
    
        /// <summary>
        /// One row of the search popup. Code and name dock left at fixed widths and the market
        /// docks right; because LastChildFill is off, none of them stretches. A left click hands
        /// this row to on_result_item_click of the owning control.
        /// </summary>
        public class WarnKeyboardElfItem : UserControl
        {
            public WarnKeyboardElfItem(BigTradeAnlysisList parent_control)
            {
                Padding = new Thickness(2, 2, 0, 0);

                DockPanel.SetDock(code_text, Dock.Left);
                format_panel.Children.Add(code_text);

                DockPanel.SetDock(name_text, Dock.Left);
                format_panel.Children.Add(name_text);

                DockPanel.SetDock(market_text, Dock.Right);
                format_panel.Children.Add(market_text);

                Content = format_panel;

                MouseLeftButtonDown+=new MouseButtonEventHandler ((sender,e)=> {
                    parent_control.on_result_item_click(this);
                });
            }
            private Weldalio.Core.CodeListItem _code_item;
            /// <summary>
            /// Static, so every row shares this one brush.
            /// </summary>
            internal static Brush market_brush = new SolidColorBrush(Color.FromRgb(0, 150, 255));
            private TextBlock code_text = new TextBlock { Width = 64 };
            private ShowTipTextBlock name_text = new ShowTipTextBlock { Width = 90 };
            public TextBlock market_text = new TextBlock { Foreground = market_brush, Width = 45 };
            private DockPanel format_panel = new DockPanel { LastChildFill = false };
            /// <summary>
            /// Setting an item copies its display code, name and market text into the row's text
            /// blocks. A null value throws when its members are read.
            /// </summary>
            public Weldalio.Core.CodeListItem code_item
            {
                get
                {
                    return _code_item;
                }
                set
                {
                    _code_item = value;
                    code_text.Text = (value).code_display;
                    name_text.Text = (value).name;
                    market_text.Text = value.market_display;
                }
            }
            public static double RowHight = 20;
        }
        public class KeyboardElfListBoxItem : ListBoxItem
        {
        

            public KeyboardElfListBoxItem()
            {
                
            }
        }

    }
}
