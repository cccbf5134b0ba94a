/*
 * Shows intraday time only for minute or second periods within one day.
 */
namespace Weldalio.DataVisualization.Component;

internal static class CandlePeriodDisplayModeResolver
{
    public static bool ShouldShowIntradayTime(bool isOverDay, bool isMinute, bool isSecond)
        => !isOverDay && (isMinute || isSecond);
}
