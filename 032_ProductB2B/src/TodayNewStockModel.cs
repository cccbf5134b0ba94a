/*
 * Fetches the count of today's new-share allotments for the current account and publishes it
 * through NewStockAmount. It is re-requested whenever a "dxcl" trade push arrives.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class TodayNewStockModel : SubscribableTradeModel
    {
        public int NewStockAmount { get { return this.newStockAmount; } set { this.newStockAmount = value; this.NotifyPropertyChanged(nameof(NewStockAmount)); } }
        private int newStockAmount;

        public TodayNewStockModel()
        {

        }


        /// <summary>
        /// 新股中签统计
        /// </summary>
        /// <returns></returns>
        public async Task RequestNewStockSumAsync()
        {
            if (this.Account == null)
            {
                return;
            }
            // Nothing is requested when the account is missing, when the user is not logged in, or
            // when the account is locked.
            if (NotLoginOrLocked())
            {
                return;
            }
            var rspNewEpisodesItem = new NewEpisodesItem(await this.Trade.RequestNewEpisodesInfoAsync(this.Account));
            // A null Data or a non-integer Count is logged as an error and the previous
            // NewStockAmount is kept.
            if (int.TryParse(rspNewEpisodesItem.Data?.Count, out var newStockAmount))
            {
                this.NewStockAmount = newStockAmount;
            }
            else
            {
                Logger.Error("今日新股查询Failed", true);
            }
        }


        protected override string[] SubscribeShareKeys => new string[] { "dxcl" };

        protected override void SubscribeReplyHandler(IntradeDataPushJob pushJob, IntradeResponse data_response)
        {
            // Not awaited; the push only triggers a fresh count request.
            this.RequestNewStockSumAsync();
        }
    }
}
