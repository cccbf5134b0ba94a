/*
 * Four event types with no payload, used only as signals.
 */
namespace Weldalio.Sdk.Config;

public class TrendReplotEvent { }

public class TrendAverageLineReplotEvent { }

public class CrosshairsEvent { }

public class CandleReplotEvent { }
