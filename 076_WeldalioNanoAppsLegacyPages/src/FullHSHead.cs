/*
 * Shows a bold header line with the combined turnover of the Shanghai and Shenzhen indices,
 * formatted as currency between two fixed labels. StartDataFeed fetches both transaction_amount
 * values once and then subscribes to pushes. Each push updates the stored value for its index and
 * redraws the sum on the UI thread. value_sh and value_sz keep the latest figure per index, so a
 * push for one index is added to the other's last value. StopDataFeed stops and drops the
 * subscriptions, and MarketChanged restarts the feed.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using System.Windows.Controls;
    using System.Windows;
    using Weldalio.Sdk;
    using Weldalio.UI;
    using Weldalio.Api.Quotes;
    using Weldalio.Core.Protocols;
    using Weldalio.Table;

    public class FullHSHead : Widget
    {
        private Label name;
        private Label content;
        private Label end;

        public FullHSHead()
            : base(null)
        {
            this.name = new Label
            {
                Content = "A股指数 （两市成交额：",
                FontWeight = System.Windows.FontWeights.Bold
            };
            this.content = new Label
            {
                FontWeight = System.Windows.FontWeights.Bold
            };

            this.end = new Label
            {
                Content = "）",
                Margin = new Thickness(0, 0, 24, 0),
                FontWeight = System.Windows.FontWeights.Bold
            };

            this.name.SetResourceReference(Label.ForegroundProperty, BrushKeys.C1);
            this.end.SetResourceReference(Label.ForegroundProperty, BrushKeys.C1);
            SetBackgroundKey(BrushKeys.F3);
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(this.name);
            sp.Children.Add(this.content);
            sp.Children.Add(this.end);
            this.content.SetResourceReference(Label.ForegroundProperty, BrushKeys.DataFieldValue);
            Child = (sp);
        }

        public override bool isLogicSealMember { get { return false; } set { } }
        /// <summary>
        /// Restarts only when MainMarketDomain.IsShanghaiShenZhen accepts the market; any other
        /// market leaves the current feed running.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (Weldalio.Sdk.Biz.MainMarket.MainMarketDomain.IsShanghaiShenZhen(market))
            {
                RestartDataFeed();
            }
        }

        public override async void StartDataFeed()
        {
            // The snapshot request is awaited before subscribing, so the first total comes from
            // this reply rather than from a push.
            var l_rsp_v2 = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(new List<Security> { releated_securites.sh_index, releated_securites.sz_index }, new List<QuoteField> { QuoteFields.transaction_amount }), null);

            try
            {
                // Subscribing comes before the values are read, so if reading the reply throws,
                // the push jobs stay in place and only the first display is skipped.
                DoSubScribe();
                
                this.value_sh = l_rsp_v2.data[releated_securites.sh_index][QuoteFields.transaction_amount].ValueAsDouble();
                this.value_sz = l_rsp_v2.data[releated_securites.sz_index][QuoteFields.transaction_amount].ValueAsDouble();
                double transaction_amount = this.value_sh + this.value_sz;
                this.content.Content = FieldTextConverter.Convert(FieldDataType.Currency, transaction_amount);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Subscribes only while the widget is visible. When it is hidden, no push jobs are created
        /// and the figure stays at the snapshot value. Each job is kept in push_jobs so that
        /// StopDataFeed can end it.
        /// </summary>
        private void DoSubScribe()
        {

            if (this.IsVisible)
            {
                var push_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new Security[] { releated_securites.sh_index, releated_securites.sz_index }, new List<QuoteField>() { QuoteFields.transaction_amount });
                foreach (var push_job in push_jobs)
                {
                    push_job.Pushed += DoSubScribeReply;
                    this.push_jobs.Add(push_job);
                }
            }
        }

        private void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            // The update is queued on the widget's Dispatcher because a WPF Label must be changed
            // on its own thread, and any exception inside is swallowed.
            Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    var pushChange = (rsp_v2 as DataResponseV2).AsPushChanged();
                    // A push that touches neither index is ignored.
                    if (!pushChange.ContainsKey(releated_securites.sh_index) && !pushChange.ContainsKey(releated_securites.sz_index))
                    {
                        return;
                    }
                    List<QuoteField> fieldsQuote = new List<QuoteField>() { QuoteFields.transaction_amount };
                    var data_v3 = new GenericSubscribePushData(rsp_v2 as DataResponseV2, fieldsQuote);

                    var data = data_v3.find_data_by_security(releated_securites.sh_index);
                    if (data != null)
                    {
                        var amount_sh = data[QuoteFields.transaction_amount].ValueAsDouble();
                        // Zero or negative amounts are skipped, so the previous figure is kept.
                        // For example, with value_sz at 400 billion, a Shanghai push of 300
                        // billion shows the currency text for 700 billion.
                        if (amount_sh > 0)
                        {
                            this.value_sh = amount_sh;
                            var amount = this.value_sh + this.value_sz;
                            this.content.Content = FieldTextConverter.Convert(FieldDataType.Currency, amount);
                        }
                    }
                    data = data_v3.find_data_by_security(releated_securites.sz_index);
                    if (data != null)
                    {
                        var amount_sz = data[QuoteFields.transaction_amount].ValueAsDouble();
                        if (amount_sz > 0)
                        {
                            this.value_sz = amount_sz;
                            var amount = this.value_sh + this.value_sz;
                            this.content.Content = FieldTextConverter.Convert(FieldDataType.Currency, amount);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }));
        }

        public override void StopDataFeed()
        {
            this.push_jobs.Stop();
            this.push_jobs.Clear();
        }

        /// <summary>
        /// Last known turnover per index; both are zero until the snapshot or a push fills them.
        /// </summary>
        double value_sh;
        double value_sz;
        List<DataPushJob> push_jobs = new List<DataPushJob>();
    }
}
