using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 图表缓存的K线数据
    /// </summary>
    public interface ICandleCacheData
    {
        int Totoal { get; }
        List<DateTime> GetTimes();
        Tuple<DateTime, Dictionary<QuoteField, object>> GetCacheValueData(int index);
        double GetLastValue(QuoteField field);
        bool GetKlineData(DateTime time, out double high, out double open, out double low, out double close);
        bool GetKlineData(DateTime time, QuoteField field, out double value);
    }
}
