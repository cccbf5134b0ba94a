/*
 * Settings for one point of a drawn line: its two points, angle, brush key, opacity, price, text
 * and whether the text shows.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DrawLineLib
{
    public class LinePropertyConfig
    {
        /// <summary>
        /// 当前是第几个点
        /// </summary>
        public int Index { get; set; }  

        //线的点
        public Point FirstPoint { get; set; }
        public Point SecondPoint { get; set; }
        /// <summary>
        /// Free-form extra string pairs. They start empty and are null only if a caller replaces
        /// them.
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();
        //角度
        public double Scale { get; set; } 
        //线的颜色
        public string Brushkey { get; set; } 
        //线的透明度
        public double Opacity { get; set; }     
        //是否显示文字
        public bool IsChecked { get; set; } 
        //价格
        public double Price { get; set; }  
        //显示的文字
        public string Content { get; set; }
    }
}
