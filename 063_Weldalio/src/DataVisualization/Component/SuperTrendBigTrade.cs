/*
 * Buckets big-trade money amounts by time for a chart with rolling turned off. Times before 9:30
 * are moved to 9:30:00, then seconds are floored to a multiple of three. Each amount is appended
 * to that bucket's list in the caller's dictionary.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 大单超势
    /// </summary>
    public class SuperTrendBigTrade : TrendBigTrade
    {
        protected override bool IsNeedRolling => false;

        protected override void SaveDataToDic(DateTime time, double d_money, ref Dictionary<DateTime, List<double>> dic_time_to_list_money)
        {
            DateTime next_time = time;
            // Any time from 9:00 to 9:29 joins the opening bucket, so 9:25:07 becomes 9:30:00.
            if (time.Hour == 9 && time.Minute < 30)
            {
                next_time = new DateTime(time.Year, time.Month, time.Day, 9, 30, 0);
            }
            // Floors to a three-second boundary: at 10:15:17, mod is 2, giving 10:15:15.
            var mod = next_time.Second % 3;
            next_time = next_time.AddSeconds(-mod);
            //以下逻辑用于压缩3秒内数据
            if (dic_time_to_list_money.TryGetValue(next_time, out var list_money))
            {
                list_money.Add(d_money);
                dic_time_to_list_money[next_time] = list_money;
            }
            else
            {
                dic_time_to_list_money[next_time] = new List<double>() { d_money };
            }
        }
    }
}
