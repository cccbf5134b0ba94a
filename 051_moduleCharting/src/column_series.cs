/*
 * Holds column data. column_point carries begin and end values, optional bid and ask counts, a
 * title, and open and close prices that stay NaN unless a constructor sets them.
 * column_series_data keeps the ordered points, the bar width and spacing, and helpers for maximum
 * and minimum end values. get_max starts at 0, so an empty or all-negative list gives 0.
 * get_auction_max returns NaN for an empty list and adds each point's absolute bid-ask difference.
 * highest maps NaN to 0, and lowest maps NaN to MaxValue, reporting 0.0 when no real value
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Module.Charting
{
	public class column_point : i_series_point
	{
		public double begin_value;
		public double end_value;
		public double bid_count_2_value;
		public double ask_count_2_value;
		public DateTime  date_time;
		public string    title = string.Empty;
		public double    close_price = Double.NaN;
		public double    open_price = Double.NaN;

		/// <summary>
		/// The default point is stamped with the current local time and zero values.
		/// </summary>
		public	column_point()
		{
			begin_value = 0.0;
			end_value = 0.0;
			date_time = DateTime.Now;
			title = string.Empty;
		}

		public column_point(double begin_value, double end_value, DateTime date_time, string title = "")
		{
			this.begin_value = begin_value;
			this.end_value = end_value;
			this.date_time = date_time;
			this.title    = title;
		}

		/// <summary>
		/// This constructor leaves the title empty and both prices NaN.
		/// </summary>
		public column_point(double begin_value, double end_value, double bid_count_2_value, double ask_count_2_value, DateTime date_time)
		{
			this.begin_value         = begin_value;
			this.end_value           = end_value;
			this.date_time           = date_time;
			this.bid_count_2_value   = bid_count_2_value;
			this.ask_count_2_value   = ask_count_2_value;
		}

		public column_point(double begin_value, double end_value, DateTime date_time,double close_price, string title = "")
		{
			this.begin_value = begin_value;
			this.end_value = end_value;
			this.date_time = date_time;
			this.title     = title;
			this.close_price = close_price;
		}

		public column_point(double begin_value, double end_value, DateTime date_time, double open_price, double close_price, string title = "")
		{
			this.begin_value = begin_value;
			this.end_value = end_value;
			this.date_time = date_time;
			this.title = title;
			this.close_price = close_price;
			this.open_price = open_price;
		}

		public object user_data { get; set; }
	}

	public class column_series_data : ISeriesData
	{
		public List<column_point>   points = new List<column_point>();
		public bool is_empty { get { return points.Count == 0; } }
		//获取points数据列表中的最大值
		public double get_max()
		{
			// A NaN end value never wins the comparison, so it is skipped.
			var max = 0.0;
			foreach (var c in points)
			{
				if (c.end_value > max)	{ max = c.end_value; }
			}
			return max;
		}

		public  double get_auction_max()
		{
			if (points.Count <= 0)
				return double.NaN;
			var max = 0.0;
			foreach (var c in points)
			{
				// End value plus the size of the bid-ask difference, e.g. end 100, ask 30 and bid
				// 50 give 120.
				var value = c.end_value + Math.Abs(c.ask_count_2_value - c.bid_count_2_value);
				if (value > max) { max = value; }
			}
			return max;
		}

		/// <summary>
		/// 每个棒子的宽度
		/// </summary>
		private double m_stick_width    = 5;
		public  double stick_width      { get { return m_stick_width; }		set { m_stick_width = value; } }
		/// <summary>
		/// 每个棒子之间空余多大
		/// </summary>
		private double m_stick_interval = 2;
		public double stick_interval    { get { return m_stick_interval; }    set { m_stick_interval = value; } }

		public double highest
		{
			get
			{
				if (points.Count <= 0) { return 0.0; }
				// NaN end values count as 0, so an all-NaN list reports 0.0.
				var h = points.Max(cp => Double.IsNaN(cp.end_value)	? 0 : cp.end_value);
				return Double.IsNaN(h) ? 0.0 : h;
			}
		}

		public double lowest
		{
			get
			{
				if (points.Count <= 0)
				{
					return 0.0;
				}
				// NaN maps to MaxValue so it never wins: end values of NaN, 5 and 3 give 3, and
				// all-NaN values report 0.0.
				var l = points.Min(cp => Double.IsNaN(cp.end_value) ? Double.MaxValue : cp.end_value);
				return l == Double.MaxValue ? 0.0 : l;
			}
		}
	}
}
