namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 列表网格线设置: whether the quote grids draw their horizontal and vertical lines.
    /// WeldalioConfiguration's SetGridLine sets both and then publishes DataGridPlotEvent.
    /// </summary>
    public class DataGridLineSetting
    {
        public bool HorizontalDataGridLine { get; set; }

        public bool VerticallDataGridLine { get; set; }
    }
}
