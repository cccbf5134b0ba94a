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
        (DateTime finalDateTime, Dictionary<QuoteField, object> values) GetCacheValueData(int index);
    }
}
