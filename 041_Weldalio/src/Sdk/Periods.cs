/*
 * Models a chart period as a value type made of an integer id and a display name, plus the
 * built-in periods and a comparer to order them. Built-in ids are small numbers (-1, 5, 11 to 19,
 * 50). Ids from 0x3000 up are custom: the 0x1000 block picks the key prefix (0x3000 M, 0x4000 D,
 * 0x5000 W, 0x6000 MO, 0x7000 Y) and the offset inside the block is the count. For example, 0x3005
 * gives count 5 and key "M5". Equality, hashing and ordering use only the id.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk {
	/// <summary>
	/// 周期对象.
	/// </summary>
	public struct Period : IVerifyable, IEquatable<Period>, IComparable<Period>{
		private readonly int _periodId;
		private readonly string _Name;

		public Period(int priodId, string Name)
		{
			_periodId = priodId;
			_Name = Name;
		}

		/// <summary>
		/// Moves a built-in id into the custom range. Ids above 12288 (0x3000) return unchanged, as
		/// do unlisted ones such as 50. For example, five_min (16) becomes 0x3005 and day (5)
		/// becomes 0x4000.
		/// </summary>
		public int GetRealId()
		{
			if (_periodId > 12288)
			{
				return _periodId;
			}

			switch (_periodId)
			{
				case -1:
					return 0x0;
				case 5:
					return 0x4000;
				case 15:
					return 0x3000;
				case 11:
					return 0x5000;
				case 12:
					return 0x6000;
				case 13:
					return 0x6003;
				case 14:
					return 0x7000;
				case 16:
					return 0x3005;
				case 17:
					return 0x300F;
				case 18:
					return 0x301E;
				case 19:
					return 0x303C;
				default:
					return _periodId;
			}
		}

		public bool IsBad{
			get
			{
				// Only id 0 with a null or empty name counts as bad, which covers _bad_value and
				// default(Period).
				return string.IsNullOrEmpty(_Name) && _periodId == 0;
			}
		}	

		public int Id()
		{
			return _periodId;
		}

		public string name { get { return _Name; } }

		public override string ToString()
		{
			return _Name;
		}

		public static bool operator ==(Period lhs, Period rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Period lhs, Period rhs)
		{
			return !lhs.Equals(rhs);
		}

		public bool Equals(Period other)
		{
			// Names are ignored, so new Period(5, "x") equals Periods.day, and two periods with id
			// 0 are equal whatever their names.
			if (other.IsBad && this.IsBad)
				return true;
			return _periodId.Equals(other._periodId);
		}

		public bool IsOverDay
		{
			get
			{
				// Ids above 0x4000 count as over a day, as do built-in ids 5 through 14 (day to
				// year). Custom ids such as 0x3005 do not.
				if (_periodId > 0x4000)
				{
					return true;
				}
				return _periodId >= Periods.day.Id() && _periodId <= Periods.year.Id();
			}
		}

		public bool IsMinute
		{
			get
			{
				// Custom ids strictly between 0x3000 and 0x4000 count as minute periods, as do
				// built-ins 15 to 19 (one_min to sixty_min).
				if (_periodId > 0x3000 && _periodId < 0x4000)
				{
					return true;
				}
				return _periodId >= Periods.one_min.Id() && _periodId <= Periods.sixty_min.Id();
			}
		}

		public bool IsCustom
		{
			get
			{
				// Every id from 0x3000 up is custom, including bare block bases such as 0x4000.
				return _periodId >= 0x3000;
			}
		}

		public int CompareTo(Period other)
		{
			return _periodId.CompareTo(other._periodId);
		}

		public override int GetHashCode()
		{
			return _periodId.GetHashCode();
		}

		public int GetCount()
		{
			// For a custom id, the offset above the highest base below it is the count. The checks
			// run from 0x7000 down so each id matches its own block; 0x6003 gives 3. Built-ins
			// return fixed counts. Anything else, including a bare base such as 0x3000, falls
			// through to 1.
			if (IsCustom)
			{
				if (_periodId > 0x7000)
				{
					return _periodId - 0x7000;
				}
				if (_periodId > 0x6000)
				{
					return _periodId - 0x6000;
				}
				if (_periodId > 0x5000)
				{
					return _periodId - 0x5000;
				}
				if (_periodId > 0x4000)
				{
					return _periodId - 0x4000;
				}
				if(_periodId > 0x3000)
				{
					return _periodId - 0x3000;
				}
			}
			else
			{
				if(Equals(Periods.five_min))
				{
					return 5;
				}
				if(Equals(Periods.fifteen_min))
				{
					return 15;
				}
				if(Equals(Periods.thirty_min))
				{
					return 30;
				}
				if(Equals(Periods.sixty_min))
				{
					return 60;
				}
				if(Equals(Periods.season))
				{
					return 3;
				}
				if(Equals(Periods.season))
				{
					return 3;
				}
			}
			return 1;
		}

		#region key

		public string NubmerKey
		{
			get {
				// Custom periods have no numeric key. Built-ins map to "31" through "39", while
				// year, trend and candle_financial get an empty string.
				if (this.IsCustom) return string.Empty;
				if (Equals(Periods.one_min))
					return "31";
				else if (Equals(Periods.five_min))
					return "32";
				else if (Equals(Periods.fifteen_min))
					return "33";
				else if (Equals(Periods.thirty_min))
					return "34";
				else if (Equals(Periods.sixty_min))
					return "35";
				else if (Equals(Periods.season))
					return "39";
				else if (Equals(Periods.month))
					return "38";
				else if (Equals(Periods.week))
					return "37";
				else if (Equals(Periods.day))
					return "36";
				return string.Empty;
			}
		}

		public string Key
		{
			get
			{
				// A custom id becomes its prefix plus its offset in the block. The decimal
				// subtrahends equal the hex bases (28672 = 0x7000 down to 12288 = 0x3000), so
				// 0x5002 gives "W2". Bare bases, trend and candle_financial give an empty string.
				if (IsCustom)
				{
					if (_periodId > 0x7000)
					{
						return string.Format("Y{0}", _periodId - 28672);
					}
					if (_periodId > 0x6000)
					{
						return string.Format("MO{0}", _periodId - 24576);
					}
					if (_periodId > 0x5000)
					{
						return string.Format("W{0}", _periodId - 20480);
					}
					if (_periodId > 0x4000)
					{
						return string.Format("D{0}", _periodId - 16384);
					}
					if (_periodId > 0x3000)
					{
						return string.Format("M{0}", _periodId - 12288);
					}
				}
				else
				{
					if (Equals(Periods.one_min))
						return "M1";
					if (Equals(Periods.five_min))
						return "M5";
					if (Equals(Periods.fifteen_min))
						return "M15";
					if (Equals(Periods.thirty_min))
						return "M30";
					if (Equals(Periods.sixty_min))
						return "M60";
					if (Equals(Periods.season))
						return "SEAS";
					if (Equals(Periods.year))
						return "YEAR";
					if (Equals(Periods.month))
						return "MONTH";
					if (Equals(Periods.week))
						return "WEEK";
					if (Equals(Periods.day))
						return "DAY";
				}

				return string.Empty;
			}
		}
		#endregion key
		/// <summary>
		/// Shared bad marker with id 0 and an empty name, so IsBad is true.
		/// </summary>
		internal readonly static Period _bad_value = new Period(0, "");
	};

	public sealed class Periods
	{
		public Periods()
		{
		}

		/// <summary>
		/// Ids 5 and 11 to 19 with their names match PeriodProfile._perido_string_config.
		/// </summary>
		public static readonly Period day = new Period(5, "日线");

		public static readonly Period trend = new Period(-1, "分时");

		public static readonly Period week = new Period(11, "周线");

		public static readonly Period month = new Period(12, "月线");

		public static readonly Period season = new Period(13, "季线");

		public static readonly Period year = new Period(14, "年线");

		public static readonly Period one_min = new Period(15, "1分");

		public static readonly Period five_min = new Period(16, "5分");

		public static readonly Period fifteen_min = new Period(17, "15分");

		public static readonly Period thirty_min = new Period(18, "30分");

		public static readonly Period sixty_min = new Period(19, "60分");

		public static readonly Period candle_financial = new Period(50, "财务");
	};

	public sealed class DefaultPeriods
	{
		public DefaultPeriods()
		{
		}

		/// <summary>
		/// Leaves out day, season, year, one_min, trend and candle_financial. all_periods adds
		/// season, year and one_min back.
		/// </summary>
		public static readonly List<Period> periods = new List<Period> { Periods.week, Periods.month, Periods.five_min, Periods.fifteen_min, Periods.thirty_min, Periods.sixty_min };
		public static readonly List<Period> all_periods = new List<Period> { Periods.week, Periods.month, Periods.season, Periods.year, Periods.one_min, Periods.five_min, Periods.fifteen_min, Periods.thirty_min, Periods.sixty_min };
	};

	public class Period_list_comparer : IComparer<Period>
	{
		bool is_decend = true;
		public Period_list_comparer(bool is_data_decend)
		{
			is_decend = is_data_decend;
		}
		/// <summary>
		/// Differs from Period.GetRealId for day, one_min, week, month and year, which map to their
		/// base plus 1 (0x4001, 0x3001, 0x5001, 0x6001, 0x7001). Trend (-1) is unlisted and stays
		/// -1, so it sorts before everything.
		/// </summary>
		public int GetRealId(int id)
		{
			if (id > 12288)
			{
				return id;
			}

			switch (id)
			{
				case 5:
					return 0x4001;
				case 15:
					return 0x3001;
				case 11:
					return 0x5001;
				case 12:
					return 0x6001;
				case 13:
					return 0x6003;
				case 14:
					return 0x7001;
				case 16:
					return 0x3005;
				case 17:
					return 0x300F;
				case 18:
					return 0x301E;
				case 19:
					return 0x303C;
				default:
					return id;
			}
		}

		public virtual int Compare(Period x, Period y)
		{
			// Both sides are compared on one scale. five_min (16 → 0x3005) sorts after one_min (15
			// → 0x3001) and before custom 0x300A, and day (0x4001) sorts after every minute id.
			var x_content = x.IsCustom ? x.Id() : GetRealId(x.Id());
			var y_content = y.IsCustom ? y.Id() : GetRealId(y.Id());
			return x_content.CompareTo(y_content);
		}
	}

	public static class PeriodProfile
	{
		/// <summary>
		/// Maps id to name for the built-ins in Periods, without trend and candle_financial.
		/// </summary>
		public static readonly Dictionary<int, string> _perido_string_config = new Dictionary<int, string>
        {
            {5, "日线"},
            {19, "60分"},
            {18, "30分"},
            {17, "15分"},
            {16, "5分"},
            {15, "1分"},
            {11, "周线"},
            {12, "月线"},
			{13, "季线"},
			{14, "年线"}
        };
	}
}
