using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    public class TrendCalculateData
    {
        /// <summary>
        /// 最高点
        /// </summary>
        public double TrendMax { get; set; }
        /// <summary>
        /// 最低点
        /// </summary>
        public double TrendMin { get; set; }
        /// <summary>
        /// 均线数据
        /// </summary>
        public PolyLineDataSet MaPolyLineDataSet { get; set; } = new PolyLineDataSet();
        /// <summary>
        /// 趋势线数据
        /// </summary>
        public PolyLineDataSet TrendPolyLinedataSet { get; set; } = new PolyLineDataSet();
        /// <summary>
        /// 画均线时 当前日期均线跟上一个均线线段的参数
        /// </summary>
        public Dictionary<DateTime, Tuple<double, double>> HlzLineParameters { get; set; } = new Dictionary<DateTime, Tuple<double, double>>();
    }
}
