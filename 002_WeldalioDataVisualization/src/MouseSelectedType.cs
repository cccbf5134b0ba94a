namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 表格鼠标命中的部位：无、列头、列分隔线（拖动改列宽）、行内容
    /// </summary>
    public enum MouseSelectedType
    {
        None,
        ColumnHeader,
        ColumnSplitter,
        RowContent,
    }
}
