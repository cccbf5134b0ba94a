using System;

namespace Weldalio.Core
{
    /// <summary>
    /// A bar period: a numeric id and a display name. Fixed ids are the ones in Periods; custom
    /// ids are encoded from 0x3000 up (0x3000 minutes, 0x4000 days, 0x5000 weeks, 0x6000 months,
    /// 0x7000 years, plus the count). A class, so that Periods.SetPeridsName renames the shared
    /// instances in place.
    /// </summary>
    public class Period : IEquatable<Period>, IComparable<Period>
    {
        private readonly int _periodId;

        public Period(int periodId, string name)
        {
            _periodId = periodId;
            this.name = name;
        }

        public static readonly Period _bad_value = new Period(0, string.Empty);

        public string name { get; set; }

        public int Id()
        {
            return _periodId;
        }

        public bool IsBad => _periodId == 0 && string.IsNullOrEmpty(name);

        public bool IsCustom => _periodId >= 0x3000;

        public bool IsOverDay => _periodId > 0x4000 || (_periodId >= Periods.day.Id() && _periodId <= Periods.year.Id());

        public bool IsMinute => (_periodId > 0x3000 && _periodId < 0x4000) || (_periodId >= Periods.one_min.Id() && _periodId <= Periods.sixty_min.Id()) || _periodId == Periods.three_min.Id();

        public bool IsSecond => _periodId >= Periods.five_sec.Id() && _periodId <= Periods.thirty_sec.Id();

        /// <summary>
        /// The kind of bar (the ops indicators' period encoder reads it): seconds and minutes as their ids give,
        /// a custom id by its base (0x5000 weeks, 0x6000 months, 0x7000 years), week, month, season and year by
        /// theirs, the other periods over a day (the day and the multi-day ids) as days, and Defalt for the rest
        /// (trend, tick, the financial candle).
        /// </summary>
        public PeriodTypes PeriodType
        {
            get
            {
                if (IsSecond) return PeriodTypes.Second;
                if (IsMinute) return PeriodTypes.Minute;
                if (_periodId > 0x7000 || _periodId == Periods.year.Id()) return PeriodTypes.Year;
                if (_periodId > 0x6000 || _periodId == Periods.month.Id()) return PeriodTypes.Month;
                if (_periodId > 0x5000 || _periodId == Periods.week.Id()) return PeriodTypes.Week;
                if (_periodId == Periods.season.Id()) return PeriodTypes.Season;
                return IsOverDay ? PeriodTypes.Day : PeriodTypes.Defalt;
            }
        }

        /// <summary>
        /// The id in the encoded form the quote server takes; encoded ids come back unchanged.
        /// </summary>
        public int GetRealId()
        {
            if (_periodId > 0x3000)
            {
                return _periodId;
            }
            switch (_periodId)
            {
                case -1: return 0x0;
                case 5: return 0x4000;
                case 11: return 0x5000;
                case 12: return 0x6000;
                case 13: return 0x6003;
                case 14: return 0x7000;
                case 15: return 0x3000;
                case 16: return 0x3005;
                case 17: return 0x300F;
                case 18: return 0x301E;
                case 19: return 0x303C;
                case 20: return 0x3003;
                default: return _periodId;
            }
        }

        private static readonly int[] Bases = { 0x7000, 0x6000, 0x5000, 0x4000, 0x3000 };
        private static readonly string[] BaseKeys = { "Y", "MO", "W", "D", "M" };

        /// <summary>
        /// How many base units one bar spans: 15 for fifteen_min, 3 for season, n for a custom id.
        /// </summary>
        public int GetCount()
        {
            if (IsCustom)
            {
                for (int i = 0; i < Bases.Length; i++)
                {
                    if (_periodId > Bases[i]) return _periodId - Bases[i];
                }
                return 1;
            }
            int real = GetRealId();
            if (real > 0x3000 && real < 0x4000) return real - 0x3000;
            return Equals(Periods.season) ? 3 : 1;
        }

        /// <summary>
        /// The number a user types for the period in the keyboard elf ("31" one minute ... "39"
        /// season, as 041's older Weldalio.Sdk.Period gives it); empty for custom periods, year
        /// and the others.
        /// </summary>
        public string NubmerKey
        {
            get
            {
                if (IsCustom) return string.Empty;
                if (Equals(Periods.one_min)) return "31";
                if (Equals(Periods.five_min)) return "32";
                if (Equals(Periods.fifteen_min)) return "33";
                if (Equals(Periods.thirty_min)) return "34";
                if (Equals(Periods.sixty_min)) return "35";
                if (Equals(Periods.season)) return "39";
                if (Equals(Periods.month)) return "38";
                if (Equals(Periods.week)) return "37";
                if (Equals(Periods.day)) return "36";
                return string.Empty;
            }
        }

        /// <summary>
        /// A short key such as "M15", "DAY" or, for a custom id, "D5" and "Y2".
        /// </summary>
        public string Key
        {
            get
            {
                if (IsCustom)
                {
                    for (int i = 0; i < Bases.Length; i++)
                    {
                        if (_periodId > Bases[i]) return BaseKeys[i] + (_periodId - Bases[i]);
                    }
                    return string.Empty;
                }
                switch (_periodId)
                {
                    case 15: case 16: case 17: case 18: case 19: case 20: return "M" + GetCount();
                    case 13: return "SEAS";
                    case 14: return "YEAR";
                    case 12: return "MONTH";
                    case 11: return "WEEK";
                    case 5: return "DAY";
                    default: return string.Empty;
                }
            }
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Periods compare by id only; two bad periods are equal.
        /// </summary>
        public bool Equals(Period other)
        {
            if ((object)other == null) return false;
            if (IsBad && other.IsBad) return true;
            return _periodId == other._periodId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Period);
        }

        public override int GetHashCode()
        {
            return _periodId.GetHashCode();
        }

        public int CompareTo(Period other)
        {
            return (object)other == null ? 1 : _periodId.CompareTo(other._periodId);
        }

        public static bool operator ==(Period left, Period right)
        {
            return (object)left == null ? (object)right == null : left.Equals(right);
        }

        public static bool operator !=(Period left, Period right)
        {
            return !(left == right);
        }
    }
}
