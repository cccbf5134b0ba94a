namespace Module.Charting
{
    using System.Collections.Generic;

    /// <summary>
    /// 用来保存上一次全部数据
    /// </summary>
    public class AlgorithmData
    {
        /// <summary>
        /// 所有收盘价格
        /// </summary>
        public List<double> CloseValues { set; get; }
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="CloseValues"></param>
        public AlgorithmData(List<double> CloseValues)
        {
            // Keeps the caller's list as is, so later changes to that list show here.
            this.CloseValues = CloseValues;
        }
    }
}
