using System;
using System.Collections.Generic;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 推拽到关键点后，右边视窗的关键点数据
    /// </summary>
    public class KeyPointData
    {
        /// <summary>
        /// 与当前显示点的图small index之间的距离
        /// </summary>
        public int Distance { get; set; }
        /// <summary>
        /// 实际时间
        /// </summary>
        public DateTime RealTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// 图small的当前index显示时间
        /// </summary>
        public DateTime CurrentDisplayTime { get; set; }
        /// <summary>
        /// 点的实际价格
        /// </summary>
        public double Price { get; set; } = double.NaN;
        /// <summary>
        /// 开盘价格
        /// </summary>
        public double OpenPrice { get; set; } = double.NaN;

        /// <summary>
        /// 保存额外信息，以备计算购销比
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Leaves RealTime at DateTime.MinValue and both prices at NaN as "not set". Test prices
        /// with double.IsNaN, since NaN never equals NaN.
        /// </summary>
        public KeyPointData() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="distance">与基准点的距离</param>
        /// <param name="rtime">真实时间</param>
        /// <param name="pr">价格</param>
        /// <param name="op">开盘价格</param>
        public KeyPointData(int distance, DateTime rtime, double pr, double op)
        {
            Distance = distance;
            RealTime = rtime;
            Price = pr;
            OpenPrice = op;
            // The display time starts equal to the real time.
            CurrentDisplayTime = rtime;
        }
    }

}
