/*
 * Sends trend quote requests out for the ApiGuids.PostMarketTrend owner and collects the replies,
 * using the V4 trend parser. GetDataAsync handles one parameter set at a time, passing each one
 * with the GmsGateway service type and the HqBase tag, and joins all the responses into one list.
 * GetRequestModel wraps a new copy of a single parameter set in a params table, and it picks the
 * concrete parameter type by how many securities the set lists.
 */
namespace Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using C;
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Api.Quotes.Protocols.Dto.Trend;
    using Weldalio.Core.Interfaces;
    using Weldalio.Core.Interfaces.DataCenter;
    using Weldalio.Core.Interfaces.Dispatcher;
    using Weldalio.Core.Interfaces.Dto;
    using Weldalio.Core.Interfaces.Interface.Dispatcher;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Gms.Protocolton.Channel;

    /// <summary>
    /// This implementation class by the interface <see cref="ITrendRequestDispatcher"/>;
    /// It has the method for dispatch Trend From gms.
    /// </summary>
    internal class TrendDispatcher : ITrendRequestDispatcher
    {
        #region Properties

        /// <summary>
        /// <see cref="IDataDispatcher.IsEnable"/>
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// <see cref="IDataDispatcher.ParserOperation"/>
        /// </summary>
        public ITrendParser ParserOperation { get; set; }

        /// <summary>
        /// <see cref="IDataDispatcher.OwenerUId"/>
        /// </summary>
        public Guid OwenerUId { get; set; }

        /// <summary>
        /// <see cref="IDataDispatcher.Name"/>
        /// </summary>
        public string Name { get; set; }
        #endregion

        #region public functions

        /// <summary>
        /// Creates an enabled dispatcher that parses trend data with the V4 parser.
        /// </summary>
        public TrendDispatcher()
        {
            // These defaults are set once here. The dispatcher starts enabled, and its parser,
            // owner id and name are all fixed by the constructor.
            IsEnable = true;
            ParserOperation = new TrendV4ParserOperation();
            OwenerUId = ApiGuids.PostMarketTrend;
            Name = global::TrendDispatch.l.A;
        }

        /// <summary>
        /// <see cref="ITrendRequestDispatcher.GetDataAsync(IDataCenter, IList{ITrendQuotePamameters})"/>
        /// </summary>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<ITrendQuotePamameters> dataModelList)
        {
            // Responses are appended in the same order as dataModelList. An empty list gives an
            // empty result, and a null list throws when the foreach starts.
            List<IResponseMessage> result = new List<IResponseMessage>();
            foreach (ITrendQuotePamameters item in dataModelList)
            {
                // Each call is awaited before the next one starts, so the requests run one after
                // another. The total time is the sum of the calls, and a failing call stops the
                // loop and leaves out all later items.
                result.AddRange(await global::B.F.A(dataCenter, ServiceTypeV4.GmsGateway, ProtocolV4TagsDefines.HqBase, item));
            }

            return result;
        }

        /// <summary>
        /// <see cref="IDataDispatcher.GetRequestModel"/>
        /// </summary>
        public IParamsTable<ITrendQuotePamameters> GetRequestModel(ITrendQuotePamameters dataModel)
        {
            global::a.ParamsTable<ITrendQuotePamameters> obj = new global::a.ParamsTable<ITrendQuotePamameters>();
            // The table holds exactly one request model. It is a fresh object built from
            // dataModel, not dataModel itself.
            obj.RequstModels.Add(CreateRequestParameters(dataModel));
            return obj;
        }

        /// <summary>
        /// This function constrcut a new instance for ITrendQuotePamameter param.
        /// </summary>
        private static ITrendQuotePamameters CreateRequestParameters(ITrendQuotePamameters dataModel)
        {
            ITrendQuotePamameters iTrendQuotePamameters;
            // The count picks the implementation. For example, two securities take the first
            // branch, while one security or none takes the second branch.
            if (dataModel.Securities.Count > 1)
            {
                global::c.A obj = new global::c.A();
                iTrendQuotePamameters = obj;
            }
            else
            {
                z obj2 = new z();
                iTrendQuotePamameters = obj2;
            }

            ITrendQuotePamameters iTrendQuotePamameters2 = iTrendQuotePamameters;
            // Only Securities, Fields and TimeRange are carried over from dataModel. Any other
            // state on dataModel does not reach the new parameter object.
            iTrendQuotePamameters2.Securities = dataModel.Securities;
            iTrendQuotePamameters2.Fields = dataModel.Fields;
            iTrendQuotePamameters2.TimeRange = dataModel.TimeRange;
            return iTrendQuotePamameters2;
        }
        #endregion
    }
}
