/*
 * Splits sort requests between server-side sorting and everything else, and fetches the sorted
 * data for them. GetRequestParam maps each parameter's sort field and puts it into either the
 * requested or the unrequested list of a single SortRequestParam. GetDataAsync builds one
 * ResponseMessage per parameter and fills it from the data center. It picks the request by the
 * parameter's block type or by its own security list. ParserOperation holds a SortMarketParser
 * unless it is replaced.
 */
namespace App.Parsing
{
    using App.Text;
    using Weldalio.Api.Quotes.Protocols.Api;
    using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
    using Weldalio.Api.Quotes.Protocols.Sort;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Interfaces.Ability.Block;
    using Weldalio.Core.Interfaces.Dispatcher;
    using Weldalio.Core.Interfaces.Dto;
    using Weldalio.Core.Interfaces.Interface.Dispatcher;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Protocols;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Weldalio.DataModel.Business;

    internal class SortMarketDispatcher : ISortMarketRequestDispatcher, IDataDispatcher
    {
        private bool isEnable = true;
        private ISortParser parserOperation = new SortMarketParser();
        private System.Guid owenerUId = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.Sort;
        private string name = UiStrings.Text03;
        /// <summary>
        /// Server-side sorting is never asked for these fields, so a parameter that sorts by
        /// industry always goes to the unrequested list.
        /// </summary>
        private static HashSet<QuoteField> sortFields = new HashSet<QuoteField> { QuoteFields.industry };

        public bool IsEnable
        {
            get
            {
                return isEnable;
            }

            set
            {
                isEnable = value;
            }
        }

        public ISortParser ParserOperation
        {
            get
            {
                return parserOperation;
            }

            set
            {
                parserOperation = value;
            }
        }

        public System.Guid OwenerUId
        {
            get
            {
                return owenerUId;
            }

            set
            {
                owenerUId = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Returns exactly one response per parameter, in input order. Each response is added
        /// before its request runs, so a parameter that matches nothing still leaves an empty
        /// response in its slot.
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(Weldalio.Core.Interfaces.DataCenter.IDataCenter dataCenter, IList<ISortQuoteParmeters> dataModelList)
        {
            IList<IResponseMessage> ret = new List<IResponseMessage>();
            foreach (var item in dataModelList)
            {
                var res = new ResponseMessage();
                ret.Add(res);

                // A block takes priority over the security list. Market blocks are fetched by
                // their markets and Bank blocks by their constituents, and either case ends the
                // iteration. A block of any other type falls through to the security list below.
                if(item.BlockID != null) // 选择板块
                {
                    BlockType blockType = AppAbilityControler.ApplicationAbility.DataProcesser.BlockAbility.GetBlockType(item.BlockID);
                    if (blockType == BlockType.Market)
                    {
                        var markets = AppAbilityControler.ApplicationAbility.DataProcesser.BlockAbility.GetMarkets(item.BlockID);
                        res.AddResponses(await DataCenter.Current.RequestDataForOrderAsync(markets, item));
                        continue;
                    }

                    if(blockType == BlockType.Bank)
                    {
                        var tasks = AppAbilityControler.ApplicationAbility.DataProcesser.BlockAbility.GetBlockConstituentStocksAsync(item.BlockID);
                        res.AddResponses(await DataCenter.Current.RequestSecuirtyOrderV1(tasks, item, strSourceSystem: StringTable.Text64(), startTime: null));
                        continue;
                    }
                }

                // Reached with no block or with a block of another type. With no securities
                // either, the error is only logged and the response stays empty.
                if(item.Securities != null && item.Securities.Any())// 自定义股票
                {
                    res.AddResponses(await (dataCenter as Weldalio.Core.DataCenter).RequestSecuirtyOrderV1(item.Securities, item, strSourceSystem: StringTable.Text64(), startTime: null));
                }
                else
                {
                    Logger.Error(StringTable.GetString777(), true);
                }
            }

            return ret;
        }

        /// <summary>
        /// Sets the trade class key from the sort field's trade class and returns the same
        /// instance, so the caller's own parameter object is changed and then listed.
        /// </summary>
        private static Weldalio.Core.Interfaces.Model.ISortQuoteParmeters MakeReadyForProceed(Weldalio.Core.Interfaces.Model.ISortQuoteParmeters item)
        {
            item.TradeClass = TradeClassHelper.GetTradeClassKey(item.SortField.FieldTradeClass);
            return item;
        }

        /// <summary>
        /// Each parameter ends up in exactly one of the two lists, and the result is always a list
        /// with one element.
        /// </summary>
        public IList<ISortRequestParam> GetRequestParam(IList<ISortQuoteParmeters> dataModelList)
        {
            var sortRequestModelContext = new SortRequestParam();
            foreach (var item in dataModelList)
            {
                // 预处理阶段
                item.MapSortField();

                // 交由服务端处理
                if (DataCenter.Current.IsHqSupportV1 && sortFields.Contains(item.SortField) == false)
                {
                    // Goes to the server only if the data center supports it, the mapped sort
                    // field is outside sortFields, and either the block is enabled or the
                    // securities pass IsHqSupportV1Dispather. For example, an enabled block sorted
                    // by a non-industry field is requested even with no securities.
                    if ((item.BlockID != null && this.IsBlockEnable(item.BlockID)) || DataCenter.IsHqSupportV1Dispather(item.Securities))
                    {
                        sortRequestModelContext.RequstModels.Add(MakeReadyForProceed(item));
                    }
                    else 
                    {
                        sortRequestModelContext.UnRequstModels.Add(item);
                    }
                }
                else
                {
                    sortRequestModelContext.UnRequstModels.Add(item);
                }
            }

            return new List<ISortRequestParam> { sortRequestModelContext as ISortRequestParam };
        }

        /// <summary>
        /// A missing link anywhere in the ability chain yields false, so the block counts as
        /// disabled and only the securities test can still send the parameter to the server.
        /// </summary>
        private bool IsBlockEnable(Block block)
        {
            return Weldalio.Core.Interfaces.AppAbilityControler.ApplicationAbility?.DataProcesser?.BlockAbility?.IsBlockEnable(block) ?? false;
        }
    }
}
