namespace Weldalio.DataVisualization
{
    // The magic-wave signal service's codes, as CandleMagicWaveHandler reads them from each day of
    // its reply (MagicWaveDataInDay). None is 0, the value a
    // missing field reads as, and the named kinds follow in the order the handler lists them.

    /// <summary>
    /// 个股类型: the kind of signal a day carries (the title's "个股信号").
    /// </summary>
    public enum MagicWaveType
    {
        None = 0,
        /// <summary>短线抄底</summary>
        ShortLine = 1,
        /// <summary>波段低点</summary>
        BottomInPeriod = 2,
        /// <summary>横盘突破</summary>
        Breakthrough = 3,
        /// <summary>危险信号</summary>
        DangerSingal = 4,
    }

    /// <summary>
    /// 趋势状态: the trend the title shows ("趋势走弱", "趋势震荡", "趋势走强").
    /// </summary>
    public enum MagicWaveTrend
    {
        None = 0,
        Weak = 1,
        Shake = 2,
        Strong = 3,
    }

    /// <summary>
    /// 信号类型 (isSignal): only 1 and -1 draw a triangle. A rise is red and a fall green on these
    /// charts, so 1 is Red and -1 Green.
    /// </summary>
    public enum MagicWaveSignal
    {
        Green = -1,
        None = 0,
        Red = 1,
    }
}
