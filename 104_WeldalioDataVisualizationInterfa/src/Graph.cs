using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Context;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;
using Weldalio.UI.Basic;

namespace Weldalio.DataVisualization.Interface {
	#region arrow one

	///<summary>单个箭头数据</summary>
	public class ArrowHeadParameter : SeriesParameter
	{
		public string Id;
		public DateTime date_time;
		public bool isLong;//是否做多
		public Point position;//在绘图区中的坐标
		/// <summary>
		/// A get-only property that no code here assigns, so it stays null.
		/// </summary>
		public Pen pen { get; }
		public string TipString { get; set; }
		/// <summary>
		/// Id is not set here and starts null.
		/// </summary>
		public ArrowHeadParameter(DateTime dateTime, bool isLongTrade, Point pos, string tipString)
		{
			this.date_time = dateTime;
			this.isLong = isLongTrade;
			this.position = pos;
            this.TipString = tipString;
		}
	}
    #endregion arrow on

    public class ArrowHeadDataSet : SeriesDataSet
    {
        public List<ArrowHeadParameter> points = new List<ArrowHeadParameter>();

        /// <summary>
        /// Empties only the arrow list.
        /// </summary>
        public override void Clear()
        {
            this.points.Clear();
        }
    }
}
