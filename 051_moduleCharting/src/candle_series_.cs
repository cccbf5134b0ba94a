/*
 * Holds candlestick data. candle_point carries one bar's date with its high, low, open and close.
 * candle_series_data keeps the ordered points, the bar width and spacing used to lay out slots,
 * and the previous close that colours a flat first bar. Its highest and lowest skip NaN values and
 * return 0.0 for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Module.Charting
{
	public class candle_point : i_series_point
	{
		public DateTime date_time;
		public double    high;
		public double    open;
		public double    low;
		public double    close;

		/// <summary>
		/// Arguments come in the order high, low, open, close, which differs from the field order.
		/// </summary>
		public candle_point(DateTime date_time, double high, double low, double open, double close)
		{
			this.date_time    = date_time;
			this.high         = high;
			this.open         = open;
			this.low          = low;
			this.close        = close;
		}
		public object   user_data { get; set; }
	}

	public class candle_series_data : ISeriesData
	{
		/// <summary>
		/// 昨收盘价
		/// </summary>
		public  double  pre_close = 0.0;
		public  bool    is_empty { get { return points.Count == 0; } }
		public  double  highest
		{ 
			get
			{
				if (points.Count <= 0)
				{
					return 0.0;
				}
				// NaN highs count as 0, so a list whose highs are all NaN reports 0.
				return points.Max(cp => (Double.IsNaN(cp.high)) ? 0 : cp.high);
			}
		}
		public  double  lowest
		{
			get
			{
				if (points.Count <= 0)
				{
					return 0.0;
				}
				// Starts from the first low, or from MaxValue when it is NaN. Lows of NaN, 9.5 and
				// 9.8 give 9.5, and all-NaN lows end at MaxValue and report 0.0.
				var min = points[0].low;
				if (Double.IsNaN(min))
				{
					min = Double.MaxValue;
				}
				foreach (var cp in points)
				{
					if (Double.IsNaN(cp.low))
					{
						continue;
					}
					if (cp.low < min)
					{
						min = cp.low;
					}
				}
				return (Double.IsNaN(min) || min == Double.MaxValue) ? 0.0 : min;
			}
		}



		/// <summary>
		/// 每个棒子的宽度
		/// </summary>
		private double m_stick_width    = 5;
		public double  stick_width      { get { return m_stick_width; } set { m_stick_width = value; } }
		/// <summary>
		/// 每个棒子之间空余多大
		/// </summary>
		private double m_stick_interval = 2;
		public  double  stick_interval  { get { return m_stick_interval; } set { m_stick_interval = value; } }
		/// <summary>
		/// 数据信息
		/// </summary>
		public List<candle_point> points = new List<candle_point>();
	}
}//namespace module.charting
