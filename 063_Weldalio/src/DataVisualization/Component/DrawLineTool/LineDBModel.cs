using System;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    /// <summary>
    /// 本地Line数据模型
    /// </summary>
    public class LineDBModel
    {
        /// <summary>
        /// 商品代码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 对应WordsInfo.Words_Value
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 对应WordsInfo.Words_Value
        /// </summary>
        public string Indicator { get; set; }
        /// <summary>
        /// 对应WordsInfo.Words_Value
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// These two flags keep lowercase names and hold int values, not bools.
        /// </summary>
        public int crossPeriodFlag { get; set; }
        public int lockedFlag { get; set; }
    }
}
