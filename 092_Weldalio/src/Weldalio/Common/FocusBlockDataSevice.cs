/*
 * Fetches the sectors of one block, ranks them, and passes a short list to callbacks queued by UI
 * code. Callers register a handler with today_done_ui or recent_done_ui, then start the matching
 * do_ request. When a reply passes its size check, every queued handler is invoked and the queue
 * is cleared; otherwise the handlers wait for a later request. Both requests filter out sectors
 * matched by remove_addition before counting.
 */
using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.Common
{
    public class FocusBlockDataSevice
    {


        public static FocusBlockDataSevice instance = new FocusBlockDataSevice();

        public delegate void reply_securities(List<Security> list);
        public List<reply_securities> reply_todayfocus_handles = new List<reply_securities>();
        public List<reply_securities> reply_recentfocus_handles = new List<reply_securities>();

        /// <summary>
        /// These specific sectors are excluded from both rankings, in addition to every code
        /// beginning with "882".
        /// </summary>
        private List<Security> removed_list = new List<Security> { new Security("URFI", "885338"), new Security("URFI", "885520"), new Security("URFI", "885391") };
        public void today_done_ui(reply_securities handler)
        {
            this.reply_todayfocus_handles.Add(handler);
        }
        public async void do_today_focus_request()
        {
            var today_sort_args = new SortArgs(0, 0, SortOrder.Desc, QuoteFields.rise_percentage);
            var list = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.jalsavan_hs_bk_gn.id, today_sort_args);
            var today_handler = new SortedCollectionReplyData(list, today_sort_args);
            if (today_handler.securities != null)
            {
                today_handler.securities.RemoveAll(remove_addition);
                // At least 9 sectors must remain after filtering. Each handler gets the top 9: for
                // example, 30 fetched and 4 removed leaves 26, of which ranks 1 to 9 are sent. A
                // null or short list leaves the handlers queued.
                if (today_handler.securities.Count >= 9)
                {
                    foreach (var handler in this.reply_todayfocus_handles)
                    {
                        handler(today_handler.securities.GetRange(0, 9));

                    }
                    this.reply_todayfocus_handles.Clear();
                }
            }
        }
        public void recent_done_ui(reply_securities handler)
        {
            this.reply_recentfocus_handles.Add(handler);
        }
        public async void do_recent_focus_request()
        {
            var redirect_sort_args = new SortArgs(0, 0, SortOrder.Desc, QuoteFields.transaction_amount);


            var list = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.jalsavan_hs_bk_gn.id, redirect_sort_args);
            var recent_handler = new SortedCollectionReplyData(list, redirect_sort_args);
            if (recent_handler.securities != null)
            {
                recent_handler.securities.RemoveAll(remove_addition);
                // This needs at least 20 sectors after filtering; with fewer nothing is sent
                // and the callbacks stay queued.
                if (recent_handler.securities.Count >= 20)
                {
                    // The 20 highest by transaction_amount are ranked again by ZHANGDIFU_5D in a
                    // second request, and that reply's securities go to the handlers.
                    recent_handler.securities = recent_handler.securities.GetRange(0, 20);
                    var today_sort_args = new SortArgs(0, 9, SortOrder.Desc, QuoteFields.ZHANGDIFU_5D);

                    var today_handler = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2( recent_handler.securities, today_sort_args), today_sort_args);
                    foreach (var handler in this.reply_recentfocus_handles)
                    {
                        handler(today_handler.securities);
                    }
                    this.reply_recentfocus_handles.Clear();
                }
            }
        }

        
        private bool remove_addition(Security code)
        {
            // IndexOf == 0 means the code text starts with "882", not merely contains it.
            if (code.Code.ToString().IndexOf("882") == 0)
            {
                return true;
            }
            if(removed_list.IndexOf(code) >= 0)
            {
                return true;
            }

            return false;
        }

    }
}
