/*
 * Seven event types, mostly replot signals: four carry nothing, and the others carry a period, a
 * display time or a price.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.Config;

public class LimitCandleEvent { }

public class PositionLineReplotEvent { }

public class BtsPonitReplotEvent
{
    public Period BTSPeriod { get; set; }
}

public class HistoryTrendBtsPonitReplotEvent
{
    public System.DateTime DisplayTime { get; set; }
}

public class EntrustReplotEvent
{
    public double Price { get; set; }
}

public class ConditionOrderReplotEvent { }

public class PriceCageReplotEvent { }
