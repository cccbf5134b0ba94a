using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 图表缓存的分时数据
    /// </summary>
    public interface ITrendCacheData
    {
        int Totoal { get; }
        Tuple<DateTime, Dictionary<QuoteField, object>> GetCacheValueData(int index);
    }
}
