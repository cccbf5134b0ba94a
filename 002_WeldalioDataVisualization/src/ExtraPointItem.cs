/*
 * A series point that adds a four-slot candle array and an open list of extra values to the single
 * value it hands to its base.
 */
namespace Weldalio.DataVisualization
{
    using System;
    using System.Collections.Generic;

    public class ExtraPointItem : SeriesPointItem
    {
        /// <summary>
        /// 蜡烛图的数据ItemData[0] 开盘价;
        /// ItemData[1] 最高价;
        /// ItemData[2]最低价;
        /// ItemData[3]收盘价;
        /// </summary>
        public double[] ItemData = new double[4];

        /// <summary>
        /// 存放m1、weekdata等模型数据长度
        /// </summary>
        public List<double> OtherData = new List<double>();

        /// <summary>
        /// The value goes to the base as a one-element list, and wd defaults to 1; ItemData stays
        /// all zeros and OtherData stays empty.
        /// </summary>
        public ExtraPointItem(DateTime time, double val, string text, string colorStr, int wd=1)
            : base(time, new List<double> { val }, text, colorStr, wd)
        {
        }
    }
}
