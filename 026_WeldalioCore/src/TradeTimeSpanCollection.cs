/*
 * Builds a list of TradeTimeSpan entries from a flat string array read in pairs, start then end.
 * The constructor parses each pair with the TradeTimeSpan constructor, while FromFieldStrings uses
 * from_field_string instead.
 */
using System.Collections.Generic;
using Weldalio.Configuration.Markets;
using Weldalio.Core.Protocols;
using WeldalioTime = Weldalio.Configuration.Markets.Time;
using Weldalio.Core.Tools;

using TradeTimeCollection = System.Collections.Generic.Dictionary<Weldalio.Configuration.Markets.TradeTimeCategory, Weldalio.Core.TradeTimeSpanCollection>;

namespace Weldalio.Core {
	public class TradeTimeSpanCollection : List<TradeTimeSpan> {
		public TradeTimeSpanCollection(params string[] date_time_strings) {
			// The array length must be even. Four strings give two spans, and an odd length throws
			// IndexOutOfRangeException on the final pair.
			for(int string_index = 0; string_index < date_time_strings.Length; string_index += 2) {
				this.Add(new TradeTimeSpan(date_time_strings[string_index], date_time_strings[string_index + 1]));
			}
		}

		public static TradeTimeSpanCollection FromFieldStrings(string[] field_strings) {
			TradeTimeSpanCollection collection = new TradeTimeSpanCollection();
			// The same pairing rule applies here, and an empty array yields an empty collection.
			for(int string_index = 0; string_index < field_strings.Length; string_index += 2) {
				collection.Add(TradeTimeSpan.from_field_string(
					field_strings[string_index], field_strings[string_index + 1]));
			}

			return collection;
		}
	}
}
