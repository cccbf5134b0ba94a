using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Core;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using PriceVolumeStatusReplyData = Weldalio.Sdk.Quotes.PriceVolumeStatusReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace Module.BidAskBoard
{
    /// <summary>
    /// The board's reply handlers that its request code names (do_request, change_status_self):
    /// the snapshot's reply is drawn like a push, a failed snapshot leaves the board blank as
    /// the cache mode draws it, and the price distribution keeps the row at the latest (limit) price.
    /// </summary>
    public partial class BidAskBoardWidget
    {
        private void do_done_request(Requestor requestor, ReplyData data)
        {
            var reply = data as RealtimeReplyData;
            Dictionary<Field, FieldValue> record;
            if (reply == null || !reply.data.TryGetValue(_security, out record))
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                change_status_self(record);
                update_data(record);
            }));
        }

        private void do_fail_request(Requestor requestor, FailData data)
        {
            var blank = new Dictionary<Field, FieldValue>();
            foreach (var field in list_current_fields)
            {
                blank[field] = FieldValue.bad_value;
            }
            update_data(blank);
        }

        private void RequestReplied_Price_distribution(Requestor requestor, ReplyData data)
        {
            var reply = data as PriceVolumeStatusReplyData;
            FieldValue latest;
            if (reply != null && lastedCache != null && lastedCache.TryGetValue(QuoteField.latest, out latest))
            {
                done_realy_data(reply, QuoteField.latest, latest);
            }
        }

        private void request_fail_Price_distribution_distribution()
        {
            lock (_syc)
            {
                resultDic = null;
            }
        }
    }
}
