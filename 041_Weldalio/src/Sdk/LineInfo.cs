using System;

namespace Weldalio.Sdk
{    
    public class LineInfo
    {
        public string LineName = "";
        public string ColorSechm = "";//配色.
        public string Color = "";   //颜色.
        public string Type = "";
        public int Width = 1;   //曲线宽度,默认是1.
        public bool IsShow = true;
        /// <summary>
        /// Kept as a string, so "1", "2" and "3" must be compared as text.
        /// </summary>
        public string UnitType = ""; //区分单位.:1 - 元; 2 - 手; 3- 股
        /// <summary>
        /// Kept as a string; empty means no digit count was set.
        /// </summary>
        public string demical = "";//double类型数据专用，小数位数.
    }

}
