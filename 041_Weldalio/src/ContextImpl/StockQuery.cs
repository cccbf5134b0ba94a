/*
 * Resolves how a security's code is shown, and turns a keyword into matching securities. For
 * options and OTC funds the display code comes from StockNameCache, with the raw code as fallback.
 * Keyword search goes to the data center, and each reply item becomes a Security built from its
 * market string and code.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.DataModel.Business;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 股票名称和代码查询服务
    /// </summary>
    class StockQuery : Singleton<StockQuery>, IStockQuery
    {
        /// <summary>
        /// 查展示的代码
        /// </summary>
        /// <param name="security">股票</param>
        /// <returns>期权或场外基金的展示代码，否则为股票代码</returns>
        public string QueryDisplayCode(Weldalio.Core.Security security)
        {
            if (security.Market.IsOption() || security.IsOtcFund())
            {
                // A null or empty cache entry drops through to the plain code below.
                string code = StockNameCache.instance.GetOptionCodeByKey(security);
                if (!string.IsNullOrEmpty(code))
                {
                    return code;
                }
            }

            return security.Code.ToString();
        }

        /// <summary>
        /// 股票联想查询
        /// </summary>
        /// <param name="keyWord">关键字</param>
        /// <returns>根据关键字匹配的期权或者股票的Security</returns>
        public async Task<IReadOnlyList<Weldalio.Core.Security>> QuerySecurities(string keyWord)
        {
            var response = await DataCenterExtension.RequestQuerySecuritiesV2(NewProtocol.DataCenter, keyWord);
            var data = new CodeListReplyData(response);

            // Reply order is kept, and ToList returns a new list each call.
            return data.data.Select(item => new Weldalio.Core.Security(item.market_str, new Weldalio.Core.Code(item.code))).ToList();
        }
    }
}
