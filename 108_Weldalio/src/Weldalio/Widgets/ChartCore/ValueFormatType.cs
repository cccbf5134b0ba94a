namespace Weldalio.Widgets.ChartCore
{
    public enum ValueFormatType
    {
        Number,
        Percentage,
        ChineseWan,
        Smart
    }
}
