/*
 * Event types for left container visibility and a common setting event with no payload.
 */
namespace Weldalio.Sdk.Config;

public class LeftSideContainerEvent
{
    public bool IsVisible { get; set; }
}

public class BlockCommonSettingEvent { }
