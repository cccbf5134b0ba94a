/*
 * Splits a realtime statistics-calculation request into one parameter set per requested field and
 * runs each one against the data center. GetRequestModel hands CreateRealtimeRequestParams three
 * functions: a security splitter that accepts every security, a field splitter that accepts only
 * the fields in SurportedFields, and a factory that makes one parameter set per field, all sharing
 * the same securities. GetDataAsync then sends each set through RequestStatscalcRealtimeV3 and
 * wraps each reply in its own ResponseMessage.
 */
using Weldalio.Core.Interfaces.DataCenter;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Realtime;
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime;

/// <summary>
/// 统计计算实时调度
/// </summary>
internal partial class RealtimeStatscalcDispatcher : IRealtimeRequestDispatcher
{
    /// <summary>
    /// 支持的字段类型
    /// </summary>
    static RealtimeStatscalcDispatcher()
    {
        // GetRequestFields tests membership in this list, so any field not added here is reported
        // as unsupported.
        SurportedFields = new List<QuoteField>
        {
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME
        };
    }
    public IRealtimeParser ParserOperation => _operation;

    public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, IList<IRealtimeQuoteParameters> dataModelList)
    {
        var result = new List<IResponseMessage>();
        // Each request is awaited before the next starts, so the result order matches the order of
        // dataModelList.
        foreach (var model in dataModelList)
        {
            var message = new ResponseMessage();
            // The call needs the concrete DataCenter type; with any other IDataCenter
            // implementation the cast yields null.
            var responses = await (dataCenter as DataCenter).RequestStatscalcRealtimeV3(model.Securities, model.Fields);
            message.AddResponses(responses);
            result.Add(message);
        }
        return result;
    }

    public static QuoteFieldsParam GetRequestFields(IEnumerable<QuoteField> fields)
    {
        var result = new QuoteFieldsParam();
        foreach (var field in fields)
        {
            // Example: fields [RiseLimitState, Open] give supported [RiseLimitState] and
            // unsupported [Open]; a field given twice is added twice.
            if (SurportedFields.Contains(field))
            {
                result.SupportedFields.Add(field);
            }
            else
            {
                result.UnSupportedFields.Add(field);
            }
        }
        return result;
    }

    /// <summary>
    /// 构建请求品类信息参数
    /// </summary>
    internal static SecuritiesParam GetRequestSecurities(IEnumerable<Security> securities)
    {
        var securitiesResult = new SecuritiesParam();
        // Every security is accepted here, so the unsupported list stays empty.
        securitiesResult.SupportedSecurities.AddRange(securities);
        return securitiesResult;
    }

    public IParamsTable<IRealtimeQuoteParameters> GetRequestModel(IRealtimeQuoteParameters dataModel)
    {
        return dataModel.CreateRealtimeRequestParams(GetRequestSecurities, GetRequestFields, (securrities, fields) =>
        {
            var result = new List<IRealtimeQuoteParameters>();
            // Example: securities [A, B] with fields [RiseLimitState, SCZTTIME] give two parameter
            // sets, each for A and B with one field.
            foreach (var field in fields)
            {
                result.Add(new RealtimeQuoteParameters
                {
                    Securities = securrities,
                    Fields = new List<QuoteField>
                    {
                        field
                    }
                });
            }

            return result;
        });
    }
}
