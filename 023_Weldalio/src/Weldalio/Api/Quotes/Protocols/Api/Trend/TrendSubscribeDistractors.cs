/*
 * Prepares and issues trend push subscriptions for the intraday, pre-market and post-market
 * sessions through V4 and V2 distractor classes. Each class defaults to an API Guid and a
 * distractor name. GetRequestParam splits each incoming model into securities to send, placed in
 * RequstModels, and securities not sent, placed in UnRequstModels; DoSubScribe turns models into
 * DataPushJob items through the DataCenter. The V4 classes filter securities by rule and rewrap
 * the supported ones in a session-specific V4 model, while the V2 class forwards whole models and
 * opens one push per security.
 */
namespace Weldalio.Api.Quotes.Protocols.Api.Trend
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Distractor;
    using Weldalio.Core.Interfaces.Interface.Param;
    using Weldalio.Core.Interfaces.Model;
    using Weldalio.Core.Protocols;
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Api.Quotes.Protocols.Api.Realtime;
    using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.Intraday;
    using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PostMarket;
    using Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PreMarket;
    using Weldalio.Api.Quotes.Protocols.Api.Rules;

    public class TrendSubscribeParam : ITrendSubscribeParam
    {
        public IList<ITrendMarketSubscribeModel> RequstModels { get; set; } = new List<ITrendMarketSubscribeModel>();

        public IList<ITrendMarketSubscribeModel> UnRequstModels { get; set; } = new List<ITrendMarketSubscribeModel>();
    }


    #region IntradayTrend
    public class IntradayTrendV4SubscribeDistractor : ITrendSubscribeDistractor
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeIntradayTrend;

        public string Name { get; set; } = DistractorDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendMarketSubscribeModel> dataModelList)
        {
            var jobList = new List<DataPushJob>();

            foreach (var dataModel in dataModelList)
            {
                // Models that do not implement ISubscribeV4 are skipped without a job, so the
                // result can hold fewer items than the input.
                if (dataModel is ISubscribeV4 req)
                {
                    jobList.Add(dataCenter.SubscribeDataV4Async(req));
                }
            }
            return jobList;
        }

        public IList<ITrendSubscribeParam> GetRequestParam(IList<ITrendMarketSubscribeModel> dataModelList)
        {
            // Produces exactly one param per input model, in input order, even when none of that
            // model's securities are supported.
            return dataModelList.Select(param => this.GetRequestModel(param)).ToList();
        }

        public ITrendSubscribeParam GetRequestModel(ITrendMarketSubscribeModel dataModel)
        {
            var param = new TrendSubscribeParam();
            // Example: for securities A, B and C where the rules support A and B, the result holds
            // a V4 request model for A and B and an unrequested TrendSubscribeModel for C, both
            // with the original Fields; when every security is supported, UnRequstModels stays
            // empty.
            var model = CommonRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (model.SupportedSecurities.Any())
            {
                if (model.UnSupportedSecurities.Any())
                {
                    param.UnRequstModels.Add(new TrendSubscribeModel()
                    {
                        Securities = model.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                param.RequstModels.Add(new TrendIntradaySubscribeModelV4()
                {
                    Securities = model.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                // When no security is supported, the original model goes unchanged into
                // UnRequstModels and nothing is requested.
                param.UnRequstModels.Add(dataModel);
            }
            return param;
        }
    }

    public class IntradayTrendV2SubscribeDistractor : ITrendSubscribeDistractor
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribeIntradayTrend;

        public string Name { get; set; } = DistractorDefine.MarketV2;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendMarketSubscribeModel> dataModelList)
        {
            var jobList = new List<DataPushJob>();

            foreach (var dataModel in dataModelList)
            {
                // Fields are copied to a list once per model, and that same list instance is
                // passed to every subscription made from the model.
                var fields = dataModel.Fields.ToList();
                foreach (var security in dataModel.Securities)
                {
                    // One job is created per security, so two models with three and two securities
                    // give five jobs, all under the trend_push name.
                    jobList.Add(dataCenter.SubscribeTrendV2("trend_push", security, fields));
                }
            }
            return jobList;
        }

        public IList<ITrendSubscribeParam> GetRequestParam(IList<ITrendMarketSubscribeModel> dataModelList)
        {
            var result = new List<ITrendSubscribeParam>();

            foreach (var dataModel in dataModelList)
            {
                // Models with no securities are dropped, so the result can be shorter than the
                // input; V2 makes no supported/unsupported split, so UnRequstModels is always
                // empty here.
                if (dataModel.Securities.Any())
                {
                    var param = new TrendSubscribeParam();
                    param.RequstModels.Add(dataModel);
                    result.Add(param);
                }
            }
            return result;
        }
    }
    #endregion

    #region PostMarket
    public class PostMarketTrendV4SubscribeDistractor : ITrendSubscribeDistractor
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribePostMarketTrend;

        public string Name { get; set; } = DistractorDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendMarketSubscribeModel> dataModelList)
        {
            var jobList = new List<DataPushJob>();

            foreach (var dataModel in dataModelList)
            {
                // As in the intraday V4 class, a model that is not ISubscribeV4 produces no job.
                if (dataModel is ISubscribeV4 req)
                {
                    jobList.Add(dataCenter.SubscribeDataV4Async(req));
                }
            }
            return jobList;
        }

        public IList<ITrendSubscribeParam> GetRequestParam(IList<ITrendMarketSubscribeModel> dataModelList)
        {
            return dataModelList.Select(param => this.GetRequestModel(param)).ToList();
        }

        public ITrendSubscribeParam GetRequestModel(ITrendMarketSubscribeModel dataModel)
        {
            var param = new TrendSubscribeParam();
            // This post-market variant filters with RealtimeRules, so that rule set decides which
            // securities count as supported here.
            var model = RealtimeRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (model.SupportedSecurities.Any())
            {
                if (model.UnSupportedSecurities.Any())
                {
                    param.UnRequstModels.Add(new TrendSubscribeModel()
                    {
                        Securities = model.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                // Supported securities are rewrapped in the post-market V4 model type, and Fields
                // is carried over unchanged.
                param.RequstModels.Add(new TrendPostMarketSubscribeModelV4()
                {
                    Securities = model.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                param.UnRequstModels.Add(dataModel);
            }
            return param;
        }
    }
    #endregion

    #region PreMarket
    public class PreMarketTrendV4SubscribeDistractor : ITrendSubscribeDistractor
    {
        public bool IsEnable { get; set; } = true;

        public Guid OwenerUId { get; set; } = ApiUidDefine.SubscribePreMarketTrend;

        public string Name { get; set; } = DistractorDefine.MarketV4;

        public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITrendMarketSubscribeModel> dataModelList)
        {
            var jobList = new List<DataPushJob>();

            foreach (var dataModel in dataModelList)
            {
                // Non-V4 models are skipped here too.
                if (dataModel is ISubscribeV4 req)
                {
                    jobList.Add(dataCenter.SubscribeDataV4Async(req));
                }
            }
            return jobList;
        }

        public IList<ITrendSubscribeParam> GetRequestParam(IList<ITrendMarketSubscribeModel> dataModelList)
        {
            return dataModelList.Select(param => this.GetRequestModel(param)).ToList();
        }

        public ITrendSubscribeParam GetRequestModel(ITrendMarketSubscribeModel dataModel)
        {
            var param = new TrendSubscribeParam();
            // Pre-market filters with CommonRules as the intraday class does; only the V4 model
            // type it wraps supported securities in differs.
            var model = CommonRules.GetRequestSecuritiesV4Rules(dataModel.Securities);
            if (model.SupportedSecurities.Any())
            {
                if (model.UnSupportedSecurities.Any())
                {
                    param.UnRequstModels.Add(new TrendSubscribeModel()
                    {
                        Securities = model.UnSupportedSecurities,
                        Fields = dataModel.Fields
                    });
                }

                param.RequstModels.Add(new TrendPreMarketSubscribeModelV4()
                {
                    Securities = model.SupportedSecurities,
                    Fields = dataModel.Fields
                });
            }
            else
            {
                param.UnRequstModels.Add(dataModel);
            }
            return param;
        }
    }
    #endregion
}
