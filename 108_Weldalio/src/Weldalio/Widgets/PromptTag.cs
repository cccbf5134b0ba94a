/*
 * Shows a closable tag for one security while live quotes put it at its limit-up price with no
 * first ask, or at its limit-down price with no first bid. StartDataFeed subscribes to quote
 * pushes for cur_record.this_security. Each push is marshalled to the UI thread, matched by full
 * code and passed to change_status_self, which sets the label text and visibility. Whether the tag
 * shows depends on three pieces of state together: is_show, cur_record.need_visible and the
 * close_flag of the limit_record_list entry for the same security. Clicking the title opens a web
 * window, and clicking the X marks the security closed so later pushes keep the tag hidden.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Common;
using Weldalio.Table;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core.Common;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    //价格提示的控件 类型：{涨停分析、跌停分析}
    //该控件会用到数据推送
    public class PromptTag : UserControl, IActivatable
    {
        //为页面布局准备
        public DockPanel main_doc = new DockPanel() { LastChildFill = true, Background = Brushes.Transparent };
        //价格显示标签 ： 涨停价格 + "\n" + 涨停原因
        private Label lable1;

        //强制关闭自己的机制
        public List<StockRecord> limit_record_list = new List<StockRecord>();

        //该控件所在的父Module 便于回调control是否被激活
        public ViewableModule ParentModule;

        //用于存储当前需求对象信息的集合
        public StockRecord cur_record = new StockRecord();

        //暂存标题信息
        string m_title = String.Empty;

        //组件是否被激活
        bool _is_show = false;
        /// <summary>
        /// Setting this recomputes Visibility at once. The tag is visible only if value is true,
        /// need_visible is true and the list entry for this security, if any, is not closed.
        /// _is_show keeps value even when the tag stays hidden, and change_status_self and DoPush
        /// test it.
        /// </summary>
        public bool is_show // 若 为true 或者满足当前应该显示时才让其显示
        {
            get { return _is_show; }
            set
            {
                //计算是否被强制关闭
                bool flag = false;
                // Entries are matched by this_security with ==, not by record identity, and only
                // the first match's close_flag is read.
                List<StockRecord> specific_list = limit_record_list.Where(
                        delegate (StockRecord item)
                        {
                            return item.this_security == this.cur_record.this_security;
                        }).ToList();
                if (specific_list.Count > 0)
                {
                    flag = specific_list.First().close_flag;
                }

                if (value == true && this.cur_record.need_visible && !flag)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }
                _is_show = value;
            }
        }

        /// <summary>
        /// The title label is docked left and the X label right. Because main_doc has
        /// LastChildFill, the X label, added last, takes the remaining width. The tag starts
        /// collapsed.
        /// </summary>
        public PromptTag(String title)
        {
            this.SetForegroundKey(BrushKeys.C1);
            this.SetBackgroundKey(BrushKeys.T2);
            m_title = title;
            lable1 = new Label() { Content = m_title };
            Label lable2 = new Label() { Content = "  X " };

            this.lable1.SetFontSizeKey("FontSize.Smaller");
            lable2.SetFontSizeKey("FontSize.Smaller");

            // The title click adds cur_record to the list without setting close_flag, so later
            // pushes keep showing the tag, but on T3 instead of T2.
            this.lable1.PreviewMouseDown += (sender, e) =>
            {
                this.SetBackgroundKey(BrushKeys.T3);
                //强制关闭集合中添加当前对象
                List<StockRecord> specific_list = limit_record_list.Where(
                        delegate (StockRecord item)
                        {
                            return item.this_security == this.cur_record.this_security;
                        }).ToList();
                if (specific_list.Count == 0)
                {
                    limit_record_list.Add(this.cur_record);
                }
                String code_name = cur_record.codename.Replace(" ", "");
                //判断是哪个模板的显示
                if (this.lable1.Content.ToString().Contains("涨停分析"))
                {
                    // The window follows the label text that change_status_self last wrote. A
                    // limit-up or limit-down text opens a 900 by 620 window with a query built
                    // from the space-stripped code name. Any other title opens cur_record.url at
                    // 638 by 466.
                    web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl(code_name + "的涨停原因"), 900, 620);
                }
                else if (this.lable1.Content.ToString().Contains("跌停分析"))
                {
                    web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl(code_name + "的跌停原因"), 900, 620);
                }
                else
                {
                    web_windows_show.important_instance.show_cef_window(this, this.cur_record.url, 638, 466);
                }
                // Handling the tunnelling press also keeps the bubbling MouseDown from being
                // raised for it.
                e.Handled = true;
            };

            // The X click sets close_flag on cur_record and on the same-security list entry, or
            // adds cur_record as that entry. While the flag stays set, is_show and
            // change_status_self keep the tag collapsed.
            lable2.PreviewMouseDown += (sender, e) =>
            {
                //更改close标志
                this.cur_record.close_flag = true;
                //先找显示队列中当前股票对应的record对象 如存在将close标志设置为true
                List<StockRecord> specific_list = limit_record_list.Where(
                        delegate (StockRecord item)
                        {
                            return item.this_security == this.cur_record.this_security;
                        }).ToList();
                //如果队列中不存在 则直接向队列中添加当前record对象
                if (specific_list.Count == 0)
                {
                    limit_record_list.Add(this.cur_record);
                }
                else //存在的话 将队列中相应record的close值设置为true
                {
                    specific_list.First().close_flag = true;
                }
                this.Visibility = Visibility.Collapsed;
                e.Handled = true;
            };

            //页面布局
            DockPanel.SetDock(lable1, Dock.Left);
            DockPanel.SetDock(lable2, Dock.Right);
            main_doc.Children.Add(lable1);
            main_doc.Children.Add(lable2);

            this.Content = main_doc;

            //组件起初设置为不可见
            this.Visibility = Visibility.Collapsed;
        }


        //ios推送到信用页面显示的统一web页面
        private static readonly String Iwencai_web_url = "http://www.Iwencai.com/stockpick/search?typed=0&preParams=&ts=1&f=1&qs=client_new_sousuo&selfsectsn=&querytype=&searchfilter=&tid=stockpick&w=";


        //用于修改组件主体的开关方法
        public void change_status_self(Dictionary<Field, Object> dic)
        {
            // A null dictionary leaves visibility unchanged. The indexer lookups throw
            // KeyNotFoundException if a field is missing.
            if (dic == null) 
                return;
            Object latest = dic[QuoteFields.latest]; //最新价
            Object upperlim_object = dic[QuoteFields.upperlim]; //涨停价     -------
            Object lowerlim_object = dic[QuoteFields.lowerlim]; //跌停价     -------
            Object go_ask_count = dic[QuoteFields.ask_count_1]; //委卖量    --------
            Object go_ask_price = dic[QuoteFields.ask_price_1]; //委卖价    --------
            Object go_bid_price = dic[QuoteFields.bid_price_1]; //委买价    --------

            //首先要保证当前价格不为bad_value
            if (!latest.Equals(FieldValue.bad_value))
            {
                //用于判断涨停价或跌停价不为badvalue的情况
                if (!upperlim_object.Equals(FieldValue.bad_value) || !lowerlim_object.Equals(FieldValue.bad_value))
                {
                    //判断是否大于等于涨停价 并且 委卖一为bad_value 则控件开启
                    if (latest.ValueAsDouble() >= upperlim_object.ValueAsDouble()
                        && (go_ask_price.Equals(FieldValue.bad_value) || go_ask_price.IsBad()))
                    {
                        // For example, upperlim 11.00, latest 11.00 and a bad ask_price_1 land
                        // here, while latest 10.99 or any valid ask falls through to the
                        // limit-down test. need_visible is set before the is_show check, so a
                        // later is_show = true can reveal the tag.
                        cur_record.need_visible = true;
                        this.lable1.Content = " 涨停分析";
                        // When inactive, only the record and the label are updated and visibility
                        // is left as it was.
                        if (!this.is_show)
                        {
                            return;
                        }

                        //同时还需要判断当前的股票是否在封闭队列之中 如果队列中存在 显示边框
                        List<StockRecord> specific_list = limit_record_list.Where(
                        delegate (StockRecord item)
                        {
                            return item.this_security == this.cur_record.this_security;
                        }).ToList();
                        // A closed entry collapses the tag, an open entry shows it on T3, and no
                        // entry shows it on the default T2.
                        if (specific_list.Count > 0)
                        {
                            if (specific_list.First().close_flag)
                            {
                                this.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                this.SetBackgroundKey(BrushKeys.T3);
                                this.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            this.SetBackgroundKey(BrushKeys.T2);
                            this.Visibility = Visibility.Visible;
                        }
                    }
                    //判断是否小于等于跌停价 并且 委买价为bad_value 满足 则开启控件
                    else if (latest.ValueAsDouble() <= lowerlim_object.ValueAsDouble()
                        && go_bid_price.Equals(FieldValue.bad_value))
                    {
                        // This mirrors the limit-up branch for a latest price at or below lowerlim
                        // with no valid first bid.
                        cur_record.need_visible = true;
                        this.lable1.Content = " 跌停分析";
                        if (!this.is_show)
                        {
                            return;
                        }
                        //同时还需要判断当前的股票是否在封闭队列之中 如果队列中存在 显示红色
                        List<StockRecord> specific_list = limit_record_list.Where(
                        delegate (StockRecord item)
                        {
                            return item.this_security == this.cur_record.this_security;
                        }).ToList();
                        if (specific_list.Count > 0)
                        {
                            if (specific_list.First().close_flag)
                            {
                                this.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                this.SetBackgroundKey(BrushKeys.T3);
                                this.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            this.SetBackgroundKey(BrushKeys.T2);
                            this.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        this.Visibility = Visibility.Collapsed;
                    }
                }
                else //为badvalue的情况直接关闭显示
                {
                    this.Visibility = Visibility.Collapsed;
                }

            }
            else //当为badvalue时 直接进行组件的关闭
            {
                this.Visibility = Visibility.Collapsed;
            }
        }



        #region 数据推送监控

        /// <summary>
        /// Holds the current subscription. DoPush and StopDataFeed stop and clear it first, so at
        /// most one job stays hooked.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        //2017-12-14定义数据推送的订阅field (latest)(upperlim)(lowerlim)(ask_count_1)
        Field[] fields = new Field[]
            {
                QuoteFields.latest,
                QuoteFields.upperlim,
                QuoteFields.lowerlim,
                QuoteFields.ask_count_1,
                QuoteFields.ask_price_1,
                QuoteFields.bid_price_1,
            };

        public void StartDataFeed() //开始进行数据推送
        {
            //prevent common multiple response issue
            DoPush();
        }
        
        /// <summary>
        /// Subscribes to the six fields for cur_record.this_security only while is_show is true.
        /// Set cur_record and is_show before calling, otherwise no feed starts.
        /// </summary>
        private async void DoPush()
        {
            push_jobs?.Stop();
            push_jobs.Clear();
            // No subscription is made while the control is not active.
            if (this.is_show == false)
            {
                return;
            }

            var push_job = Sdk.NewProtocol.DataCenter.SubscribeTrendV2("", cur_record.this_security, WeldalioHelper.ConverListFiled(fields.ToList()));
            if (push_jobs != null)
            {
            push_jobs.Add(push_job);
            push_job.Pushed += on_pushed;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the UI handler synchronously, so the pushing thread waits until
        /// the tag is updated.
        /// </summary>
        public void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            var reply = new TrendPushDataV2(replied as DataResponseV2, null);
            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_done_ui), reply);
        }

        /// <summary>
        /// Looks for a full_code equal to Market followed by Code. The break leaves only the inner
        /// loop, so later stocks in the push are still scanned. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public void on_pushed_done_ui(TrendPushDataV2 reply)
        {
            try
            {
                Security aim_sec = cur_record.this_security;
                foreach (var stock in reply.data)
                    foreach (var field_value in stock.field_values)
                        if (field_value.Key.FieldID == QuoteFields.full_code.FieldID)
                            if (field_value.Value.ValueAsString().Equals(aim_sec.Market + "" + aim_sec.Code))
                            {
                                change_status_self(stock.field_values.ConvertToObjectDic());
                                break;
                            }
            }
            catch (Exception e)
            {
                Weldalio.Util.LogHelper.Quote.LogError(e.ToString());
            }
        }

        //停止数据推送的方法
        public void StopDataFeed()
        {
            push_jobs?.Stop();
            push_jobs.Clear();
        }

        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }

        #endregion

        #region 代码变更

        /// <summary>
        /// Restarts only for a two-character market found at index 1 of the Market text. For
        /// example, "AB" matches "xAB" but not "ABx", and any other length is ignored.
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length == 2 && cur_record.this_security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        #endregion

    }
}
