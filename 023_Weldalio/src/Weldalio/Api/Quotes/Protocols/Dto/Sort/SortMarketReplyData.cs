/*
 * Holds a sort-market reply: values grouped first by trade-class key, then by security, then by
 * quote field, plus the list of returned securities and the total count. Every typed reader goes
 * through GetValue, which picks the trade-class bucket from the field and returns null on any
 * miss. GetDoubleValue, GetStringValue and TryGetValue turn that null into NaN, an empty string or
 * false. Data starts as an empty dictionary, so IsBad is false unless Data is set to null.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.DataModel.Enum;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Dto.Sort;

public class SortMarketReplyData : ISortMarketReplyData
{
    public bool IsBad => Data == null;

    #region ISortMarketReplyData

    /// <inheritdoc/>
    public IDictionary<string, SecurityDataDic> Data { get; set; } =
        new Dictionary<string, SecurityDataDic>();

    /// <inheritdoc/>
    public IList<Security> securities { get; set; }

    /// <inheritdoc />
    public uint Total { get; set; }

    #endregion

    #region IResponseData

    private readonly IList<IResponseHeader> _headers = new List<IResponseHeader>();
    public IList<IResponseHeader> Headers => _headers;

    #endregion

    #region IBusinessResponse

    public ISortQuoteParmeters RequestModel { get; set; }
    public BussinessResponseCode ErrorCode { get; set; }

    private string _errorMsg = string.Empty;
    public string ErrorMsg
    {
        get => _errorMsg;
        set => _errorMsg = value;
    }

    #endregion

    #region IQuerySecurityData

    public double GetDoubleValue(Security security, Field field)
    {
        object value = GetValue(security, field);
        if (value != null)
        {
            return value.ValueAsDouble();
        }
        else
        {
            return double.NaN;
        }
    }

    /// <summary>
    /// 取值
    /// </summary>
    private object GetValue(Security security, Field field)
    {
        // A bad reply or a field that is not a QuoteField yields null, so GetDoubleValue returns
        // NaN and GetStringValue returns an empty string.
        if (IsBad || field is not QuoteField qf)
        {
            return null;
        }

        // Intraday fields use the fixed Intraday key, and any other trade class is mapped through
        // GetTradeClassKey, so a field only finds values stored under the bucket for its own trade
        // class.
        string tradeClass = TradeClassDefinition.Intraday;
        if (qf.FieldTradeClass != TradeClass.Intraday)
        {
            tradeClass = qf.FieldTradeClass.GetTradeClassKey();
        }

        if (Data.TryGetValue(tradeClass, out var securityDataDic) &&
            securityDataDic.TryGetValue(security, out var dic) && dic.TryGetValue(qf, out var value))
        {
            return value;
        }

        return null;
    }

    public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field
    {
        Dictionary<T, double> results = new Dictionary<T, double>();
        foreach (var field in fields)
        {
            // Every requested field gets an entry, with NaN for a field that is not a QuoteField
            // or has no stored value.
            results[field] = GetDoubleValue(security, field);
        }

        return results;
    }

    public string GetStringValue(Security security, Field field)
    {
        object value = GetValue(security, field);
        if (value != null)
        {
            return value.ValueAsString();
        }
        else
        {
            return string.Empty;
        }
    }

    public bool IsExists(Security security)
    {
        // Membership comes from the securities list, not from Data, and a null list means that no
        // security exists.
        return securities?.Contains(security) ?? false;
    }

    public bool TryGetValue<T>(Security security, Field field, out T value) where T : struct
    {
        var objValue = GetValue(security, field);
        // No numeric conversion happens here: the stored object must already be a boxed T.
        if (objValue is T tValue)
        {
            value = tValue;
            return true;
        }
        else
        {
            value = default(T);
            return false;
        }
    }

    #endregion
}
