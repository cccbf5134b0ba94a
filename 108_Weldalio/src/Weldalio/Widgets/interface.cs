/*
 * Collects small chart contracts and enums used across the widgets: series and axis interfaces,
 * button and display kinds, a Win32 point struct and drawing-line states.
 */
using Weldalio.UI;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets {
	/// <summary>
	/// Values run from 0 to 5, so strength is 2 here but 1 in panmian_type; the two enums do not
	/// convert into each other by casting the number.
	/// </summary>
	public enum cross_line_type {
		normal,//普通十字线
		hide,//隐藏
		strength,//强弱
		invest,//投资
		money_effect,//赚钱效应
		offshore_funds //外盘流入
	}
	
	public interface i_series {
		ChartCanvas parent_canvas { set; }
		ISeriesData series_data { get; set; }
		void plot(ISeriesData data);
		void replot();
	}

	public interface i_axis<scale_type> {
		/// <summary>
		/// base_value_for_percent_y defaults to -1 when the caller omits it.
		/// </summary>
		double value_to_ratio( scale_type value, double base_value_for_percent_y = -1 ); //0~1
		string value_to_text(scale_type value, bool is_only_show_price = false);
		scale_type ratio_to_value(double ratio);
		void plot_to_dc(DrawingContext dc, Rect relative_rect, axis_position position, System.Collections.Generic.List<double> ratios );
		string on_label_convert( scale_type scale );
	}

	public enum btntype
	{
		FXJ,
		Q,
		bang,
		zhang,
		cai,
		zhen,
		L
	}
	public enum bid_count_show_type
	{
		hand,
		money
	}
	public static class Win32 
	{
		/// <summary>
		/// Two int fields in X, Y order, matching the layout of a Win32 POINT.
		/// </summary>
		public struct POINT
		{
			public int X;
			public int Y;
		}
	}
	public enum gridline_orientation { 
		vertical,
		horizontal
	}

	public enum axis_position 
	{ 
		left,
		top,
		right,
		bottom
	}

	public interface i_series_point {
	    object user_data { get; set; }
    }

	public interface i_summaryable {//价格线的那个ui
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Sdk.summary_value>> summary_from_position(double mouse_x);
    }

	/// <summary>
	/// bad is explicitly -1, then strength starts at 1 and the rest follow in order, so
	/// offshore_funds is 4.
	/// </summary>
	public enum panmian_type
	{
		bad = -1,//ok之前的初始化当前正在显示的标签类型
        strength = 1,//强弱
        invest,//投资
        money_effect,//赚钱效应
        offshore_funds//外盘流入
    }
}
namespace Weldalio.Widgets.Charting.IndexManager
{
	public enum FileType
	{
		txt=0, 
		py =1
	}
}
namespace Weldalio.Widgets
{
	/// <summary>
	/// off_drawline is an alias of none, so both equal 0 and compare equal.
	/// </summary>
	public enum drawline_state {
		none,
		add_drawline,
		add_drawling_third_point,
		// The drawing canvas's name for no drawing under way.
		off_drawline = none
	}

	public enum graphic_behavior {
		add,
		remove,
		size_changed,
		move
	}
}
