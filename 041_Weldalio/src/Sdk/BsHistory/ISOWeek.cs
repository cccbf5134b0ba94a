using System;

namespace Weldalio.Sdk.BsHistory
{
    /// <summary>
    /// The ISO 8601 week date that BsWeeklyRefreshPolicy reads (System.Globalization.ISOWeek of
    /// .NET Core, which net48 lacks): weeks begin on Monday, and a week belongs to the year of its
    /// Thursday.
    /// </summary>
    internal static class ISOWeek
    {
        public static int GetYear(DateTime date) => Thursday(date).Year;

        public static int GetWeekOfYear(DateTime date) => (Thursday(date).DayOfYear - 1) / 7 + 1;

        private static DateTime Thursday(DateTime date)
        {
            int day = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
            return date.Date.AddDays(4 - day);
        }
    }
}
