/*
 * Holds one market's settings: an old numeric id, names, volume unit, price decimals, display info
 * and trading sessions. After construction only volume_unit, price_decimal and trading_sessions
 * change, and trading_sessions is rebuilt from a comma-separated string.
 */
using System;

namespace Weldalio.Sdk {
	/// <summary>
	/// 市场信息.
	/// (老行情市场编码名称对应的profile)
	/// </summary>
	public sealed class MarketProfile {
		/// <summary>
		/// 不负责深度复制
		/// </summary>
		public MarketProfile(ushort old_id, uint volume_unit, uint price_decimal, TradeTimeSpanCollection trading_sessions, show_info_collection show_info, string full_name, string short_name)
		{
			this.old_id = old_id;
			this.full_name = full_name;
			this.short_name = short_name;
			this.trading_sessions = trading_sessions;
			this.volume_unit = volume_unit;
			this.price_decimal = price_decimal;
			this.show_info = show_info;
		}

		/// <summary>
		/// copy后, 修改不会导致原始值发生变化, 在用户状态文件中用到.
		/// </summary>
		public MarketProfile copy()
		{
			// The new profile points at the same show_info and trading_sessions objects as the
			// original. Its volume_unit and price_decimal are its own values. Calling
			// change_trading_sessions on the copy swaps the copy's reference and leaves the
			// original's collection alone.
			return new MarketProfile(old_id, volume_unit, price_decimal, trading_sessions, show_info, full_name, short_name);
		}

		public ushort old_id { get; private set; } 
		public string short_name { get; private set; } 
		public string full_name { get; private set; } 
		public uint volume_unit { get; set; } 
		public uint price_decimal { get; set; } 
		public show_info_collection show_info { get; private set; } 
		public TradeTimeSpanCollection trading_sessions { get; private set; } 

		/// <summary>
		/// 更改交易时间轴
		/// </summary>
		/// <param name="time_axis_string">交易时间轴(逗号分割)</param>
		public void change_trading_sessions(string time_axis_string)
		{
			// A trailing comma is removed first so Split does not produce an empty last field. For
			// example, "09:30,11:30," becomes "09:30,11:30" and splits into two fields. An empty
			// string throws here because index -1 is read.
			if (time_axis_string[time_axis_string.Length - 1] == ',')
				time_axis_string = time_axis_string.Substring(0, time_axis_string.Length - 1);
			string[] vector = time_axis_string.Split(',');
			// The whole collection is replaced, not edited, so any profile sharing the old
			// collection keeps it unchanged.
			this.trading_sessions = TradeTimeSpanCollection.FromFieldStrings(vector);
		}
	}
}
