/*
 * Enumerates ad fatigue measures: show date, total and daily shows and clicks.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 疲劳度枚举
    /// </summary>
    public enum AdFatigueType
    {
        showDate,
        show,
        click,
        everyDayClick,
        everyDayShow
    }
}
