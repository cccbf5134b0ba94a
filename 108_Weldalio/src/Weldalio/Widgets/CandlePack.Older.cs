using Weldalio.DataModel.Business;

namespace Weldalio.Widgets {
	using Weldalio.Core;
	using Weldalio.Core.Protocols;
	using Weldalio.Sdk;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Threading.Tasks;
	using System.Windows.Media;
	using Color = System.Windows.Media.Color;
	using System.Collections.Concurrent;
	using Weldalio.Api.Quotes;

	using size = System.UInt64;
	using System.Windows.Media.Effects;
	using Weldalio.Sdk.ModuleModel;
	using System.Diagnostics;
	using Debug = System.Diagnostics.Debug;
	using System.Windows.Controls;
	using ToolTip = System.Windows.Controls.ToolTip;

	///<summary>
	///K线主视图（包括K线、坐标系、技术指标和数据显示）
	///K线的数据在这里算，和K线走势有关的历史信息提示也在这里
	///</summary>
	public sealed partial class CandlePack : CandleBasePack {
		// Three methods out of the build: nothing calls them, and
		// they stand on pieces of another generation that the program lacks: the multi-pack pane CandleDDKTPack,
		// the news-entry decoder Quick.QuickDecoder with kline_instance's base data (and the news fields
		// GGXX, DZGG, CQCX, SSCP, GRAZJY of a candle reply), and the coordinate system
		// CurrentCoordinateSystem with its RangeIndex.
		/// <summary>
		/// 当前请求参数
		/// </summary>
		/// <param name="Pack"></param>
		/// <param name="param"></param>
		void InitCandleRequestParam(CandleBasePack Pack, int param) {
			switch (Pack.pack_name) {
				case "多头空头":
					CandleDDKTPack ddkt = Pack as CandleDDKTPack;
					if (param == 0) {
						ddkt.DDKT_VALUE_3 = param;
						DoCandleRequest();
					}
					break;
			}
		}

		/// <summary>
		/// k线公告颜色
		/// </summary>
		/// <param name="dic_ret"></param>
		/// <returns></returns>
		internal kxyd_color_type get_kxyd_color_and_cache(System.DateTime flag_key, Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue> dic_ret) {
			kxyd_color_info value;
			// A cached date with counted colour types returns the cached colour; several types
			// give other. Any other case rebuilds the entry.
			if (kxyd_color_cache.TryGetValue(flag_key, out value)) {
				if (value.total_count != 0 && value.color_type.Count > 0) {
					if (value.color_type.Count > 1) {
						return kxyd_color_type.other;
					}
					return value.color_type.First();
				}
			} else {
				value = new kxyd_color_info();
			}
			Dictionary<Weldalio.Core.FieldValue, FieldValue> dic_dictionary = new Dictionary<FieldValue, FieldValue>();
			if (dic_ret.TryGetValue(QuoteFields.GGXX, out FieldValue fieldvalues)) {
				var tongyong = fieldvalues.ValueAsString().Split('|');
				foreach (var item in tongyong) {
					string[] item_ss = { "@@@" };
					var tttt = item.Split(item_ss, System.StringSplitOptions.RemoveEmptyEntries);
					// Split entries with two parts are kept only when the second part is the
					// report key or the pdf key.
					if (tttt.Length == 2 && tttt[1] != GongGaokey && tttt[1] != pdfkey) {
						continue;
					}
					var qick_decoder = new Quick.QuickDecoder();
					string decodeStr = qick_decoder.decode_kxyd(tttt[0], kline_instance.get_instance().GetBaseData());
					if (string.IsNullOrEmpty(decodeStr)) {
						decodeStr = tttt[0];
					}
					string item_0 = tttt[2] + @"@@@";
					string luji = item_0 + cjmx;
					// Entries whose decoded text starts with the id followed by the detail key are
					// skipped.
					if (decodeStr.IndexOf(luji) == 0) {
						continue;
					}
					string result = item_0 + (tttt[1] == GongGaokey ? "report" : "announcement");
					if (dic_dictionary.ContainsKey(new FieldValue(result)) == false) {
						dic_dictionary[new FieldValue(result)] = new FieldValue(tttt[2]);
					}
				}
			}
			if (dic_ret.TryGetValue(QuoteFields.DZGG, out fieldvalues)) {
				var tttt = fieldvalues.ValueAsString().Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (tttt.Length > 0) {
					var result = string.Concat(tttt[0], "@@@", "announcement");
					if (dic_dictionary.ContainsKey(new FieldValue(result)) == false) {
						dic_dictionary[new FieldValue(result)] = new FieldValue(tttt[1]);
					}
				}
			}
			if (dic_ret.TryGetValue(QuoteFields.CQCX, out fieldvalues)) {
				var tttt = fieldvalues.ValueAsString().Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (tttt.Length > 0) {
					var result = string.Concat(tttt[0], "@@@", "announcement");
					if (dic_dictionary.ContainsKey(new FieldValue(result)) == false) {
						dic_dictionary[new FieldValue(result)] = new FieldValue(tttt[1]);
					}
				}
			}
			if (dic_ret.TryGetValue(QuoteFields.SSCP, out fieldvalues)) {
				var tttt = fieldvalues.ValueAsString().Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (tttt.Length > 0) {
					var result = string.Concat(tttt[0], "@@@", "announcement");
					if (dic_dictionary.ContainsKey(new FieldValue(result)) == false) {
						dic_dictionary[new FieldValue(result)] = new FieldValue(tttt[1]);
					}
				}
			}
			if (dic_ret.TryGetValue(QuoteFields.GRAZJY, out fieldvalues)) {
				var tttt = fieldvalues.ValueAsString().Split(new string[] { "@@@" }, System.StringSplitOptions.RemoveEmptyEntries);
				if (tttt.Length > 0) {
					var result = string.Concat(tttt[0], "@@@", "news");
					if (dic_dictionary.ContainsKey(new FieldValue(result)) == false) {
						dic_dictionary[new FieldValue(result)] = new FieldValue(tttt[1]);
					}
				}
			}
			value.dict_key = flag_key.ToString("yyyyMMdd");
			value.total_count = dic_dictionary.Count;
			value.color_type = new HashSet<kxyd_color_type>();
			kxyd_color_cache[flag_key] = value;
			if (dic_dictionary.Count() > 0) {
				string first = dic_dictionary.First().Key.value;
				// IndexOf must be greater than 0 because each key begins with an id followed by
				// "@@@". The first collected entry decides the colour: announcement gives red and
				// report gives blue.
				if (first.IndexOf("announcement") > 0) {
					return kxyd_color_type.red;
				} else if (first.IndexOf("report") > 0) {
					return kxyd_color_type.blue;
				}
			} else {
				return kxyd_color_type.other;
			}
			return kxyd_color_type.other;
		}

		/// <summary>
		/// 副图根据主图数据变化执行
		/// </summary>
		public void refresh_position() {
			if (is_first_refresh_position) {
				// On the first refresh the position is pushed to int.MaxValue, so the view starts
				// at the newest bars.
				CurrentCoordinateSystem.position = int.MaxValue;
				is_first_refresh_position = false;
			}

			//render k-line & move coordinate system
			candle_info inf = candle_instance.get_instance().get_candle_info(m_group_manager_id);
			int m_total_count = get_cache_count();
			// The view covers the last bars in the cache. For example, 300 bars with a view of 100
			// give 200..299. Math.Max keeps both ends at 0 or above when there are fewer bars than
			// the view width.
			CurrentCoordinateSystem.analog = new RangeIndex(Math.Max(0, m_total_count - CurrentCoordinateSystem.view), Math.Max(0, m_total_count - 1));

			// cross等的XY坐标将在 update_series_data 中赋值
			update_series_data(false, Security);
		}
	}
}
