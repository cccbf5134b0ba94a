namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 画价配置时用到的参数
    /// </summary>
    public class NewBoxLineDataModel
    {
        /// <summary>
        /// 最高价
        /// </summary>
        public double HighPrice { get; set; }
        /// <summary>
        /// 最低价
        /// </summary>
        public double LowPrice { get; set; }
        /// <summary>
        /// 振幅
        /// </summary>
        public double Amplitude { get; set; }
        /// <summary>
        /// 中间价格
        /// </summary>
        public double AveragePrice { get; set; }
        /// <summary>
        /// 第一个价格
        /// </summary>
        public double StartPrice { get; set; }
    }
}
