/*
 * Widens the outer candle provider with a settable current security and the cache position of the
 * first candle. It adds a partial-cache read that also reports its first and last indexes.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    public interface ICandleInnerDataProvider : ICandleOuterDataProvider, IBaseOuterDataProvider
    {
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount,out int firstIndex,out int lastindex);

        int IndexOfFirstKlineInCache { get; }

        DateTimeDiscreteAxis GetXAxis();

        Security curSecurity { get; set; }


        RightArgs RightOpt { get;}
        
    }
}
