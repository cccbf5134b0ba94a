namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 盯盘布局方式
    /// </summary>
    public enum LayoutModelType
    {
        /// <summary>
        /// Watch-screen layouts; each name gives the arrangement of its panes.
        /// </summary>
        Uniform,
        /// <summary>
        /// Stored as ordinal values, so insert new layouts only at the end.
        /// </summary>
        OneLeftThreeRight,
        TwoLeftOneRight,
        TwoTopOneBottom,
        OneLeftTwoRight,
        OneUpTwoDown,
        OneUpThreeDown,
        OneUpFourDown,
        TwoUpOneDown,
        TwoUpThreeDown,
        ThreeUpOneDown,
        OneTopFourBottom,
        ThreeTopOneBottom,
        OneBigFiveSmall,
        ThreeLeftOneRight,
        OneLeftFourRight
    }
}
