/*
 * Adds a comparison view to the security grid that works with the compare-data singleton.
 * compare_securities_replay converts the grid's stock list into its paired Hong Kong securities
 * and asks the data center for one sorted page that fits the visible window. It then sets the
 * scrollbar from the full total and converts the page back to stock securities before handing it
 * to done_realy_data. request_compare_securites fetches six quote fields for all compare
 * securities plus one extra index, updates local data, and only then subscribes to the same list
 * and fields.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;
#pragma warning disable 1591
namespace Weldalio.Widgets
{

    public partial class SecurityGridWidget
    {
        private async void compare_securities_replay()
        {
            var total_secs = Weldalio.Common.china_hongkong_compare_data.instance.get_hk_security_list(await Weldalio.Common.china_hongkong_compare_data.instance.get_stock_list());

            // The sort falls back to latest only when the grid's field ID is the negative of
            // latest's ID; any other ID, including latest's own, sorts by rise_percentage. For
            // example, if latest has ID 5, an ID of -5 picks latest and an ID of 5 picks
            // rise_percentage.
            Field sortField = sort_field.FieldID == 0 - QuoteFields.latest.FieldID ? QuoteFields.latest : QuoteFields.rise_percentage;
            // The request asks only for one page: it starts at the first visible row and holds as
            // many rows as the port view shows.
            var args = new SortArgs(visible_begin, (int)manager.portview_size, sort_order_type,
                sortField, ExcludeOption.None, null, ExcludeBlockIds.None);

            var data = await Sdk.NewProtocol.DataCenter.RequestSortedSecuritiesV2(total_secs, args);

            var data_obtained3 = new SortedCollectionReplyData(data, args);

            // The scrollbar range uses the total of the whole sorted set rather than the size of
            // the returned page, so the user can scroll past the loaded rows.
            SetScrollbarMaxvalue(data_obtained3.total);

            done_realy_data(Weldalio.Common.china_hongkong_compare_data.instance.get_stock_security_list(data_obtained3.securities));
        }

        private async Task request_compare_securites()
        {
            List<QuoteField> list = new List<QuoteField>();
            list.Add(QuoteFields.full_code);
            list.Add(QuoteFields.security_name);
            list.Add(QuoteFields.prev_close);
            list.Add(QuoteFields.latest);
            list.Add(QuoteFields.rise_percentage);
            list.Add(QuoteFields.exchange_rate);

            // The extra index added below is both requested and subscribed, because the same list
            // is passed to both calls.
            List<Security> secs = Weldalio.Common.china_hongkong_compare_data.instance.get_all_security_list(Securities);
            //加入沪股通指数
            secs.Add(new Security("USHI", "1A0001"));

            var data = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(secs, list);

            try
            {
                RealtimeReplyDataWithCache real_data = new RealtimeReplyDataWithCache(data, list);

                //更新本地
                update_multiple_security_data_related(real_data.Data);
                // This call sits inside the try, after the local update, so a failure while
                // parsing the reply or updating skips the subscription and is only logged.
                DoCompareSecuritesSubscribe(secs, list);
            }
            catch (Exception ex)
            {
                Logger.Error("error:request_compare_securites", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "request_compare_securites", ""), ex);
            }
        }

        private enum SelfStockShowType
        {
            Default = 0,
            Futures = 1,
            UnFutures = 2,
        }

    }
}
