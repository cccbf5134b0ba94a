/*
 * Creating either event writes a DelegateType into the shared chart operation config. The
 * parameterless one writes back the value already stored there.
 */
using Weldalio.Core;

namespace Weldalio.Sdk.Config;

public class DelegateReplotEvent
{
    public DelegateReplotEvent(DelegateType type)
    {
        ChartConfig.Instance.ChartOperation.DelegateType = type;
    }
}

public class DelegateReplotCurrentEvent : DelegateReplotEvent
{
    public DelegateReplotCurrentEvent() : base(ChartConfig.Instance.ChartOperation.DelegateType)
    {
    }
}
