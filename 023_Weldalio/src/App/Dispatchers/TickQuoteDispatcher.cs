/*
 * Turns one intraday tick request into a single version-4 parameter object and queries it through
 * the common V4 helper, returning only the first response. GetRequestModel converts the caller's
 * parameter and wraps it in a params table. GetDataAsync then sends one prepared parameter to the
 * data center's quote service.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Snapshots;

#endregion

namespace App.Dispatchers;
  

class TickQuoteDispatcher<T>:
    ITickMarketRequestDispatcher,
    IDataDispatcher,
    ITickDivideParameters,
    IDivideParamters<ITickQuoteParameter>
where T : class, new() 
{
    public bool IsEnable { get; set; } = true;
    public ITickParser ParserOperation { get; set; } = new TickParser();
    public Guid OwenerUId { get; set; } = ApiGuids.IntradayTick;
    public string Name { get; set; } = UiStrings.Text01;
    public async Task<IResponseMessage?> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter? parameter)
    {
        List<IResponseMessage>? result = await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async<ITickQuoteParameter>(dataCenter, ServiceTypeV4.Quote, StringTable.Text161(), parameter);
        // The helper returns a list of messages, and only its first entry is handed back; an empty
        // list gives null.
        var first = result.FirstOrDefault();
        return first; 
    } 

    /// <summary>
    /// Builds a new T and copies only Securities and TimeRange from the incoming request. A request
    /// with more than one security throws ArgumentException, so callers must split multi-security
    /// requests first. T is expected to implement ITickQuoteParameter for the cast to produce an
    /// object.
    /// </summary>
    static ITickQuoteParameter TV3toTV4(ITickQuoteParameter? pageOption)
    {
        if (pageOption.Securities.Count > 1 ) throw new ArgumentException(StringTable.Text14()); 
        var parameter = new T() as ITickQuoteParameter;
        parameter.Securities = pageOption.Securities;

        parameter.TimeRange = pageOption.TimeRange; //版本4 起始和终止时间；这里采用时间片  不采用 起始时间， 截止时间数字  
        return parameter;
    }

    public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
    {
        var paraTable = new ParamsTable<ITickQuoteParameter>();
        // Exactly one request model is placed in the table for each incoming parameter.
        paraTable.RequstModels.Add(TV3toTV4(dataModel));

        return paraTable;
    }
}
