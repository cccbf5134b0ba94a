/*
 * Plain settings bag for one drawn line: index, two points, scale, brush key, opacity, check
 * state, the price recorded at creation, text content and extra string properties.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DrawLineTool.Model
{
    public class LinePropertyConfig
    {
        public int Index { get; set; }
        public Point FirstPoint { get; set; }
        public Point SecondPoint { get; set; }

        /// <summary>
        /// 放大系数
        /// </summary>
        private double _scale;
        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public string Brushkey { get; set; }
        public double Opacity { get; set; }

        public bool IsChecked { get; set; }
        /// <summary>
        /// 保存当时创建的画价点
        /// </summary>
        public double Price { get; set; }
        /// <summary>
        /// 构图增加线段内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add keys without a null check.
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();
    }
}
