/*
 * Shows a small clickable tag over a chart: a title label and a close icon that together flag when
 * the current security sits at its upper or lower price limit. change_status_self reads one field
 * snapshot, marks the record as needing display, and sets `is_show` from the record's flags and a
 * user setting. StartDataFeed subscribes to pushed quotes only while the tag is visible. Each push
 * is moved onto the UI dispatcher, matched to the security by full code and fed back through
 * change_status_self. Clicking the title opens a web window chosen by the label text, and clicking
 * the icon closes the tag for the current record.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Common;
using Weldalio.Table;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The owner assigns cur_StockRecord after construction; until then the tag works on an empty
    /// StockRecord.
    /// </summary>
    public class ChartPromtTag : UserControl, IActivatable
    {
        public ChartPromtTag(string title)
        {
            main_doc = new DockPanel()
            {
                LastChildFill = true,
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center
            };

            limit_StockRecord_list = new List<StockRecord>();
            cur_StockRecord = new StockRecord();
            m_title = "";
            // These fields are the ones DoPush subscribes to; change_status_self reads latest, the
            // two limits and both first-level prices from what arrives.
            fields = new Field[] { QuoteFields.latest, QuoteFields.upperlim, QuoteFields.lowerlim, QuoteFields.ask_count_1, QuoteFields.ask_price_1, QuoteFields.bid_price_1 };
            push_jobs = new List<DataPushJob>();

            this.SetForegroundKey(BrushKeys.C2);
            this.SetBackgroundKey(BrushKeys.T2);

            m_title = title;

            Padding = new Thickness(5, 0, 5, 0);

            TitleLabel = new Label()
            {
                Content = m_title,
                Margin = new Thickness(0, 0, 0, 0),
            };

            _closeLabel = new Label()
            {
                Content = new WeldalioIcon("DrawingGroup.NotifDelete") { SizePattern = IconSizePattern.Regular },
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
            };

            TitleLabel.SetFontSizeKey("FontSize.Smaller");
            _closeLabel.SetFontSizeKey("FontSize.Smaller");

            // The title's click handler first remembers the record in limit_StockRecord_list, then
            // opens a window whose page depends on the label text that change_status_self last
            // set.
            TitleLabel.PreviewMouseDown += (sender, e) =>
            {
                // A record is added at most once per security, compared with ==, so repeated
                // clicks leave one entry. LimitUpDownAndNoticeManagement later reads that entry's
                // close_flag to decide whether the notice is wanted.
                if (limit_StockRecord_list.Where(item => item.this_security == cur_StockRecord.this_security).ToList().Count == 0)
                {
                    limit_StockRecord_list.Add(cur_StockRecord);
                }

                // Spaces are stripped from codename before it is put into the query text passed to
                // Helpers.GetLimitUrl.
                var companyCodeAndName = cur_StockRecord.codename.Replace(" ", "");
                // Contains rather than equality is used, so the leading space that
                // change_status_self puts in the label text still matches.
                if (TitleLabel.Content.ToString().Contains("涨停分析"))
                {

                    web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl($"{companyCodeAndName}的涨停原因"), 900, 620);
                }
                else if (TitleLabel.Content.ToString().Contains("跌停分析"))
                {

                    web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl($"{companyCodeAndName}的跌停原因"), 900, 620);
                }
                else
                {
                    // Any other title, such as the notice tag's, opens the record's own url in the
                    // smaller 638x466 window.
                    web_windows_show.important_instance.show_cef_window(this, cur_StockRecord.url, 638, 466);
                }
            };

            _closeLabel.PreviewMouseDown += (sender, e) =>
            {
                // Hiding goes through is_show so Visibility and the stored flag stay in step; the
                // record keeps the close, so later quotes leave the tag hidden.
                is_show = false;
                cur_StockRecord.close_flag = true;
            };

            DockPanel.SetDock(TitleLabel, Dock.Left);
            DockPanel.SetDock(_closeLabel, Dock.Right);

            main_doc.Children.Add(TitleLabel);
            main_doc.Children.Add(_closeLabel);

            Content = main_doc;

            // The tag starts collapsed and stays hidden until change_status_self or the owner sets
            // `is_show` to true.
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The setter writes Visibility and the backing field together, so the flag and what is
        /// drawn agree. Setting Visibility directly would leave `_is_show` stale.
        /// </summary>
        public bool is_show
        {
            get { return _is_show; }

            set
            {
                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _is_show = value;
            }
        }

        public Label TitleLabel { get; }

        /// <summary>
        /// Null input returns at once and changes nothing, including visibility.
        /// </summary>
        public void change_status_self(Dictionary<Field, object> dic)
        {
            if (dic == null)
            {
                return;
            }

            // The Dictionary indexer throws KeyNotFoundException if any of these five keys is
            // missing, so callers must pass a map built from the subscribed fields.
            var latest = dic[QuoteFields.latest];
            var upper = dic[QuoteFields.upperlim];
            var lower = dic[QuoteFields.lowerlim];
            var ask_price_1 = dic[QuoteFields.ask_price_1];
            var bid_price_1 = dic[QuoteFields.bid_price_1];
            if (!latest.Equals(FieldValue.bad_value))
            {
                if (!upper.Equals(FieldValue.bad_value) || !lower.Equals(FieldValue.bad_value))
                {
                    // Example: latest 11.00, upper limit 11.00 and no valid ask price means the
                    // record is marked visible and the label is switched to the upper-limit text.
                    // Nothing in this method sets need_visible back to false, so once set it holds
                    // until the record is replaced.
                    if (latest.ValueAsDouble() >= upper.ValueAsDouble() && (ask_price_1.Equals(FieldValue.bad_value) || ask_price_1.IsBad()))
                    {
                        cur_StockRecord.need_visible = true;
                        TitleLabel.Content = " 涨停分析";
                    }
                    else if (latest.ValueAsDouble() <= lower.ValueAsDouble() && bid_price_1.Equals(FieldValue.bad_value))
                    {
                        cur_StockRecord.need_visible = true;
                        TitleLabel.Content = " 跌停分析";
                    }
                }
            }

            this.SetBackgroundKey(BrushKeys.T2);

            // The tag shows only when the record needs it, the user has not closed it and the user
            // setting for limit analysis is "true".
            this.is_show = !cur_StockRecord.close_flag && cur_StockRecord.need_visible && personal_center.instance.GetValue("function_set/information/limit_analysis") == "true";
        }

        #region IActivatable Members

        public void StartDataFeed()
        {
            DoPush();
        }

        /// <summary>
        /// Any previous subscriptions are stopped and cleared before a new one is made, so a
        /// restart does not leave two jobs pushing into on_pushed.
        /// </summary>
        void DoPush()
        {
            if (push_jobs == null)
            {
            }
            else
            {
                push_jobs.Stop();
            }
            push_jobs?.Clear();
            // A collapsed tag subscribes to nothing. That is why callers run change_status_self,
            // which may make the tag visible, before StartDataFeed.
            if (this.IsVisible)
            {
                DataPushJob job = NewProtocol.DataCenter.SubscribeTrendV2("", cur_StockRecord.this_security, WeldalioHelper.ConverListFiled(fields.ToList()));
                if (push_jobs != null)
                {
                    push_jobs.Add(job);
                    job.Pushed += on_pushed;

                }
            }
        }

        /// <summary>
        /// This may run off the UI thread, so the response is wrapped and handed to the dispatcher
        /// with BeginInvoke; WPF controls may only be changed on their dispatcher thread.
        /// </summary>
        public void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            TrendPushDataV2 job = new TrendPushDataV2(replied as DataResponseV2);
            Application.Current.Dispatcher.BeginInvoke(new Action<TrendPushDataV2>(on_pushed_done_ui), job);
        }

        /// <summary>
        /// Each pushed item is checked for a full_code equal to the current security's string form,
        /// and only matching items update the tag.
        /// </summary>
        public void on_pushed_done_ui(TrendPushDataV2 reply)
        {
            Security sec = cur_StockRecord.this_security;
            foreach (TrendPushDataItemV2 d in reply.data)
            {
                foreach (KeyValuePair<QuoteField, FieldValue> f in d.field_values)
                {
                    if (f.Key == QuoteFields.full_code && f.Value.ValueAsString().Equals(sec.ToString()))
                    {
                        change_status_self(d.field_values.ConvertToObjectDic());

                        // break leaves only the field loop. Every matching item in the reply is
                        // still processed, and the last one decides the label.
                        break;
                    }
                }
            }
        }

        public void StopDataFeed()
        {
            if (push_jobs == null)
            {
            }
            else
            {
                push_jobs.Stop();
            }
            push_jobs?.Clear();
        }

        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }

        /// <summary>
        /// Restarts only for a two-character market string that occurs in the security's market
        /// text starting at index 1. For example, "AB" matches "xAB…" but not "ABx…".
        /// </summary>
        public void MarketChanged(string market)
        {
            if (market.Length == 2 && cur_StockRecord.this_security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        #endregion

        #region 所有事务内存对象
        const int LEFT_RUGHT_MARGIN = 5;

        public DockPanel main_doc;
        readonly Label _closeLabel;

        /// <summary>
        /// Holds the records whose title was clicked, at most one per security. The close flag on
        /// these records outlives a change of cur_StockRecord.
        /// </summary>
        public List<StockRecord> limit_StockRecord_list;
        /// <summary>
        /// The owner replaces this object on each security change. The close icon sets close_flag
        /// on whichever object is current.
        /// </summary>
        public StockRecord cur_StockRecord;

        private bool _is_show;
        private string m_title;

        private Field[] fields;

        List<DataPushJob> push_jobs;

        public ViewableModule ParentModule;
        #endregion

        #region 设置关闭状态
        public void SetCloseButtonVisibility(Visibility visibility)
        {
            _closeLabel.Visibility = visibility;
        }

        private void TitleLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (limit_StockRecord_list.Where(item => item.this_security == cur_StockRecord.this_security).ToList().Count == 0)
            {
                limit_StockRecord_list.Add(cur_StockRecord);
            }

            var companyCodeAndName = cur_StockRecord.codename.Replace(" ", "");
            if (TitleLabel.Content.ToString().Contains("涨停分析"))
            {

                web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl($"{companyCodeAndName}的涨停原因"), 900, 620);
            }
            else if (TitleLabel.Content.ToString().Contains("跌停分析"))
            {

                web_windows_show.limit_instance.show_cef_window(this, Helpers.GetLimitUrl($"{companyCodeAndName}的跌停原因"), 900, 620);
            }
            else
            {
                web_windows_show.important_instance.show_cef_window(this, cur_StockRecord.url, 638, 466);
            }
        }

        /// <summary>
        /// Unlike the close icon's lambda, this hides the tag without setting close_flag, so a
        /// later quote may show it again.
        /// </summary>
        private void CloseLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            is_show = false;
        }
        #endregion
    }
}
