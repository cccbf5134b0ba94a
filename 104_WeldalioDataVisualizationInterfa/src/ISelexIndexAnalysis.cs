namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 通达信编辑 接口
    /// </summary>
    public interface ISelexIndexAnalysis
    {
        /// <summary>
        /// 分析 截面
        /// </summary>
        uint SelectIndex { get; set; }
    }
}
