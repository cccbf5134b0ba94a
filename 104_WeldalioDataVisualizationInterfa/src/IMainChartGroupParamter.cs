namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The main chart group (the quotation page's trend and K-line charts) as the pages and the
    /// multi-period view know it: the multi-period view is made for one, and the quotation page
    /// treats keys pressed on one as chart keys. Its callers use nothing but the type.
    /// </summary>
    public interface IMainChartGroupParamter
    {
    }
}
