/*
 * Collects the securities of three night-session blocks, requesting each in turn and appending the
 * replies in block order: shang_night, da_shang_night, then zheng_shang_night.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataModel.Business;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.FuturePro
{
    public static class NightMainContractClass
    {
        /// <summary>
        /// 请求夜盘证券代码
        /// </summary>
        /// <returns>包含夜盘证券的列表</returns>
        public static async Task<List<Security>> RequestNightSecutiry()
        {
            var nightSecurities = new List<Security>();

            // One SortArgs, descending by full_code, serves all three requests, so within each
            // block the securities come in descending full_code order.
            var args = new SortArgs(0, 0, SortOrder.Descend, (Field) QuoteFields.full_code);
            var sortedRes = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.shang_night.id, args), args);
            nightSecurities.AddRange(sortedRes.securities);

            sortedRes = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.da_shang_night.id, args), args);
            nightSecurities.AddRange(sortedRes.securities);

            sortedRes = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.zheng_shang_night.id, args), args);
            nightSecurities.AddRange(sortedRes.securities);

            return nightSecurities;
        }
    }
}
