/*
 * Holds three V4 tick subscription dispatchers: intraday, post-market and pre-market. Each
 * GetRequestModel splits the request's securities with
 * CommonParseHelper.GetRequestSecuritiesV4Rules. Securities the rules reject go back as an
 * unrequested model, and the supported ones become V4 subscription parameters. The intraday
 * dispatcher also groups the supported securities by their market's server tag, making one
 * parameter set per tag; the post- and pre-market dispatchers put them all in a single set.
 * DoSubScribe starts one SubscribeDataV4Async job for each model that implements ISubscribeV4.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;

internal class IntradayTickV4SubscribeDispatcher: ITickSubscribeDispatcher
{
    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
    {
        var jobs = new List<DataPushJob>();
        foreach (var model in dataModelList)
        {
            // A model that does not implement ISubscribeV4 yields no job and raises no error, so
            // the job list can be shorter than the input.
            if (model is ISubscribeV4 subscribeModel)
            {
                jobs.Add(dataCenter.SubscribeDataV4Async(model as ISubscribeV4));
            }
        }
        return jobs;
    }

    public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
    {
        var resultParamsTable = new DivideParamsTable<ITickQuoteParameter>();
        var securitiesParam = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);

        // When no security is supported, the original request is returned unchanged, fields
        // included, as the only unrequested model.
        if (securitiesParam.SupportedSecurities.Any())
        {
            // On partial support, the rejected securities are returned in a new TickSubscribeModel
            // that carries the same fields as the supported part.
            if (securitiesParam.UnSupportedSecurities.Any())
            {
                resultParamsTable.UnRequstModels.Add(new TickSubscribeModel
                {
                    Securities = securitiesParam.UnSupportedSecurities,
                    Fields = dataModel.Fields
                });
            }

            // Example: securities from markets M1, M1 and M2 whose HqSubscribe tags differ give
            // two parameter sets, two securities under M1's tag and one under M2's; markets that
            // map to the same tag are merged.
            var securitiesGrouping = securitiesParam.SupportedSecurities.GroupBy(s =>
                CommonParseHelper.GetTagKey(s.Market, ProtocolV4TagsDefines.HqSubscribe));
    
            foreach (var grouping in securitiesGrouping)
            {
                resultParamsTable.RequstModels.Add(new TickIntradaySubscribeParametersV4
                {
                    Securities = grouping.ToList(),
                    ServerTag = grouping.Key,
                    Fields = dataModel.Fields
                });
            }
        }
        else
        {
            resultParamsTable.UnRequstModels.Add(dataModel);
        }

        return resultParamsTable;
    }
}

/// <summary>
/// Post-market counterpart of the intraday V4 subscriber, with the same security split and job
/// creation but no grouping by server tag and no ServerTag assigned.
/// </summary>
public class PostMarketTickV4SubscribeDispatcher : ITickSubscribeDispatcher
{
    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
    {
        var jobs = new List<DataPushJob>();
        foreach (var model in dataModelList)
        {
            if (model is ISubscribeV4 subscribeModel)
            {
                jobs.Add(dataCenter.SubscribeDataV4Async(model as ISubscribeV4));
            }
        }
        return jobs;
    }
    public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
    {
        var resultParamsTable = new DivideParamsTable<ITickQuoteParameter>();
        var securitiesParam = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);

        if (securitiesParam.SupportedSecurities.Any())
        {
            if (securitiesParam.UnSupportedSecurities.Any())
            {
                resultParamsTable.UnRequstModels.Add(new TickSubscribeModel
                {
                    Securities = securitiesParam.UnSupportedSecurities,
                    Fields = dataModel.Fields
                });
            }

            // All supported securities go into one parameter set, whatever their markets.
            resultParamsTable.RequstModels.Add(new TickPostMarketSubscribeParametersV4()
            {
                Securities = securitiesParam.SupportedSecurities,
                Fields = dataModel.Fields
            });
        }
        else
        {
            resultParamsTable.UnRequstModels.Add(dataModel);
        }

        return resultParamsTable;
    }
}

/// <summary>
/// Pre-market counterpart, identical to the post-market dispatcher except that it builds
/// TickPreMarketSubscribeParametersV4.
/// </summary>
public class PreMarketTickV4SubscribeDispatcher : ITickSubscribeDispatcher
{
    public IList<DataPushJob> DoSubScribe(DataCenter dataCenter, IList<ITickQuoteParameter> dataModelList)
    {
        var jobs = new List<DataPushJob>();
        foreach (var model in dataModelList)
        {
            if (model is ISubscribeV4 subscribeModel)
            {
                jobs.Add(dataCenter.SubscribeDataV4Async(model as ISubscribeV4));
            }
        }
        return jobs;
    }

    public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
    {
        var resultParamsTable = new DivideParamsTable<ITickQuoteParameter>();
        var securitiesParam = CommonParseHelper.GetRequestSecuritiesV4Rules(dataModel.Securities);

        if (securitiesParam.SupportedSecurities.Any())
        {
            if (securitiesParam.UnSupportedSecurities.Any())
            {
                resultParamsTable.UnRequstModels.Add(new TickSubscribeModel
                {
                    Securities = securitiesParam.UnSupportedSecurities,
                    Fields = dataModel.Fields
                });
            }

            // As in the post-market dispatcher, all supported securities share one parameter set
            // and no ServerTag is set.
            resultParamsTable.RequstModels.Add(new TickPreMarketSubscribeParametersV4()
            {
                Securities = securitiesParam.SupportedSecurities,
                Fields = dataModel.Fields
            });
        }
        else
        {
            resultParamsTable.UnRequstModels.Add(dataModel);
        }

        return resultParamsTable;
    }
}
