/*
 * Acts as the sort-market dispatcher named SubdivideBlock and turns each sort request model into
 * its own request parameter, expanding subdivided blocks into explicit security lists.
 * GetRequestParam yields one SortRequestParam per model, in input order. When IInitTransXml
 * reports a model's block as subdivided, the model's Securities are replaced by that block's
 * securities and its BlockID is cleared, changing the caller's model in place. GetDataAsync
 * supplies no data.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Product.Voyager.WeldalioContext.DataAccessor
{
    /// <summary>
    /// 板块细分服务器数据调度
    /// 为防止开发需求没有对需求进行细分，对板块名下所有数据在此处进行分批请求
    /// </summary>
    class SubdivideBlockDispatcher : ISortMarketRequestDispatcher, IDataDispatcher
    {
        /// <summary>
        /// 启用
        /// </summary>
        public bool IsEnable { get; set; }
        /// <summary>
        /// WeldalioQuote.DLL中解析器
        /// </summary>
        public ISortParser ParserOperation { get; set; }
        /// <summary>
        /// Plugin应用id
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.Sort;
        /// <summary>
        /// 请求时获取供数服务名
        /// </summary>
        public string Name { get; set; } = "SubdivideBlock";
        /// <summary>
        /// 接口未提供
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {

            // Returns null rather than a Task, so callers must not await this method.
            return null;
        }
        /// <summary>
        /// 将板块名下所有证券
        /// </summary>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            var requestParams = new List<ISortRequestParam>();
            foreach (var item in dataModelList)
            {
                var requestParam = new SortRequestParam();
                // Models without a block ID pass through unchanged.
                if (item.BlockID != null)
                {
                    // The interface is looked up once per model with a block ID; if it is absent,
                    // the ?? false leaves the model as it was.
                    var inittransxml = WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.Misc.IInitTransXml>();
                    if (inittransxml?.IsSubdivideBlock(item.BlockID) ?? false)
                    {
                        // For example, a model whose BlockID names a subdivided block leaves here
                        // with that block's securities and a null BlockID, so the request asks for
                        // the securities directly.
                        item.Securities = inittransxml?.GetSecuritiesByBlockId(item.BlockID);
                        item.BlockID = null;
                    }
                }
                // Every model gets its own parameter holding just that model; an empty input list
                // yields an empty result.
                requestParam.UnRequstModels.Add(item);
                requestParams.Add(requestParam);
            }
            return requestParams;
        }
    }
}
