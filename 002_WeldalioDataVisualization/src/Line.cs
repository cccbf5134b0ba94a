/*
 * Plain holders with no logic: one for two lists of line values, one for a line's name, colour,
 * type, width and visibility settings.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    //画线工具类：不需要考虑价格lastPrice
    public class line_with_base_info
    {
        public List<double> ListData = new List<double>();
        public List<double> ListOtherData = new List<double>();
    }

    public class LineInfo
    {
        public string LineName = "";
        public string ColorSechm = "";
        public string Color = "";
        public string Type = "";
        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int Width = 1;
        /// <summary>
        /// Lines start visible unless set otherwise.
        /// </summary>
        public bool IsShow = true;
        //相对坐标下使用
        public string UnitType = "";
        public string demical = "";//小数位
    }
}
