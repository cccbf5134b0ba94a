/*
 * Class-level settings read by GridForEx and GridModel: IsShowLines sets ShowGridLines, and a
 * nonzero Width sets the width.
 */
using System;

namespace Weldalio.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
   public class GridAttribute : Attribute
    {
        /// <summary>
        ///  Grid是否显示外边框线
        /// </summary>
        public bool IsShowLines { get; set; }

        /// <summary>
        /// 表格宽度
        /// </summary>
        public double Width { get; set; }

        public string BackGround { set; get; }
        public string FontSize { get; set; }

        /// <summary>
        /// Used as each data row's Height and as the header's MinHeight.
        /// </summary>
        public double RowHeight { set; get; }
    }
}
