namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// How a y axis shows its values (prices, percentages, volumes, indicator values); each axis handler formats the kinds it knows and shows the rest plainly.
    /// </summary>
    public enum YAxisValueType
    {
        None,
        Normal,
        Percent,
        Logarithm,
        Real,
        Percentage,
        Auto,
        YA_Pixle_Value,
        Price,
        Ratio,
        PercentOfIndex,
        Unit,
        NumberValue,
        INDICATORS,
        Total,
        DefaultAxis,
        Float,
        Value,
        YValue,
        ChangeCheap,
        Common,
        Volume,
        YRatio,
        pencentageFormalized,
        DoubleLine,
        Time,
        TrendPriceCageLimitValue,
        Fixed,
        成交量,
        DoubleRise,
        Std,
        Chinese,
        RatioOnBase,
        Quantity,
        Regular,
        NormalPrice,
    }
}
