namespace Weldalio.Sdk
{
    /// <summary>
    /// 系列标记
    /// </summary>
    public enum SeriesMark
    {
        /// <summary>
        /// Whether a series is marked as rising, falling or fixed.
        /// </summary>
        None, Rise, Fall, Fixed,
        // The names the title bars and packs test a mark by.
        up = Rise, down = Fall, rise = Rise, fall = Fall, flat = Fixed, noset = None,
        NONE = None, none = None, Up = Rise, Down = Fall, Equal = Fixed,
        // The chart engine's own marks (108 Weldalio.Widgets series and title bars).
        normal = 4, tick_base = 5, tick_raise = 6, tick_down = 7, bid = 8, offer = 9, avg_up = 10, avg_down = 11,
        up_0 = 12, down_0 = 13, upArrow = 14, downArrow = 15, DataPoint = 16, BullishLineFilled = 17, BearishLineFilled = 18,
        // The packs' other names for these marks: a rise, a fall, no change, no mark.
        UP = Rise, Raise = Rise, Increase = Rise, UpColor = Rise, positive = Rise,
        DOWN = Fall, Drop = Fall, Decrease = Fall, DownColor = Fall, negative = Fall,
        // The formula pack marks a rising line bad and a falling one good.
        bad = Rise, good = Fall,
        EQUAL = Fixed, average = Fixed, Mark_Balance = Fixed,
        Empty = None, Zero = None, invase = None, InitialMark = None, INVALID = None, StopColor = None,
        UpArrow = upArrow, DownArrow = downArrow, UP_ARROW_INDICATOR = upArrow,
        // More packs' names: no direction, no mark; the USA trend's percent-shown average at.
        NEUTRAL = Fixed, Mark_None = None, Percent = 19,
        // The bargain-hunting pane names its marks by colour: red rising, green falling, black unchanged.
        red = Rise, green = Fall, black = Fixed,
        // The big-money trend pane's unchanged mark.
        equal = Fixed,
    }
}
