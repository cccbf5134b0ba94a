namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Grids that can scroll back to the first row.
    /// </summary>
    public interface GridControllable
    {
        /// <summary>
        /// 回到表格最顶端
        /// </summary>
        void ScrollToTop();
    }
}
