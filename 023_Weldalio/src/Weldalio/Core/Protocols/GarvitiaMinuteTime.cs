/*
 * Converts the integer time fields of packets into Unix seconds or a DateTime, and packs a
 * DateTime back into the bit-packed minute form. GarvitiaToUnixTimestamp sorts a value by size:
 * zero and negatives give -1, values below 10000000 or above 230000000 pass through unchanged, the
 * YYYYMMDD band becomes a local date, and the rest are unpacked by GarvitiaTimeToUnixDateTime.
 * That method reads each field with ExtractBits, and EncodeGarvitiaTime writes the same layout.
 */
using System;

namespace Weldalio.Core.Protocols
{
	public class GarvitiaMinuteTime
	{
		// 分钟线压缩时间：6位[分钟] 5位[小时] 5位[日] 4位[月] 8位[年-1900]

		internal static int ExtractBits(int wSize, short iLSize, short j)
		{
			UInt32 uData = (UInt32)wSize;

			// Shifts the wanted field down to bit 0, and the left and right shift pair then keeps
			// only its low j bits, so ExtractBits(v, 6, 5) returns bits 6 to 10.
			UInt32 X = (UInt32)(uData >> iLSize);
			X = (UInt32)(X << (32 - j));
			X = (UInt32)(X >> (32 - j));

			return (int)X;
		}

		internal static int GarvitiaToUnixTime(int iPackTick)
		{
			return (int)GarvitiaToUnixTimestamp(iPackTick);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="iPackTick">
		/// 大于230000000：原值返回
		/// 小于等于0：返回-1
		/// 小于10000000：原值返回
		/// 10000000至22000000：YYYYMMDD格式的日期
		/// 其他：分钟线压缩时间
		/// </param>
		/// <returns></returns>
		internal static long GarvitiaToUnixTimestamp(int iPackTick)
		{

			int packTmpTick = iPackTick;
			if (packTmpTick > RawValueThreshold)
			{
				// 实数
				return packTmpTick;
			}
			else if (packTmpTick > 0)
			{
				// Worked case: 9:30 on 15 Jan 2024 packs to 30 + (9 << 6) + (15 << 11) + (1 << 16)
				// + (124 << 20) = 130120286, which lies in the packed band.
				if (packTmpTick < PackedTimeThreshold)
				{
					// A value such as 20240115 splits by / 10000, % 10000 / 100 and % 100 into
					// 2024, 1 and 15, built as UTC midnight. An impossible date such as 20241301
					// makes the DateTime constructor throw.
					if (packTmpTick < DateThreshold)
					{
						// 实数
						return packTmpTick;
					}
					else
					{
						//考虑时区问题UnixTime需要是本地时间
						DateTime dtTmp = new DateTime((int)(packTmpTick / 10000), (packTmpTick % 10000) / 100, packTmpTick % 100, 0, 0, 0, DateTimeKind.Utc).ToLocalTime();
						return WeldalioHelper.DateTimeToLocalUnixTimeStamp(dtTmp);
					}

                }
                else
				{
					return ConvertPackTick2UnixSeconds(packTmpTick);
				}

            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// KLine packed time field convert to unix seconds
        /// </summary>
        /// <param name="packedTicks"></param>
        private static long ConvertPackTick2UnixSeconds(int packedTicks)
        {
            DateTime dtime = GarvitiaTimeToUnixDateTime(packedTicks);
            long rt = WeldalioHelper.DateTimeToUnixTimeStamp(dtime);
            return rt;
        }

        public static DateTime GarvitiaTimeToUnixDateTime(int value)
        {
            // The DateTime has unspecified kind, and a packed month or day of 0 makes its
            // constructor throw.
            int minute = ExtractBits(value, 0, 6);
            int hour = ExtractBits(value, 6, 5);
            int day = ExtractBits(value, 11, 5);
            int month = ExtractBits(value, 16, 4);
            int year = ExtractBits(value, 20, 8) + 1900;

            //本地时间
            DateTime dt = new DateTime(year, month, day, hour, minute, 0);

            return dt;
        }
        /// <summary>
        /// 将时间编码为分钟线压缩时间
        /// </summary>
        /// <param name="dwTime">本地时间</param>
        /// <returns></returns>
        internal static long EncodeGarvitiaTime(DateTime dwTime)
		{
			// This is the inverse of GarvitiaTimeToUnixDateTime. Years outside 1900 to 2155 wrap
			// within 8 bits, and seconds are dropped.
			long value = dwTime.Minute & 0x3F;

			value += ((long)(dwTime.Hour & 0x1F) << 6);
			value += ((long)(dwTime.Day & 0x1F) << 11);
			value += ((long)(dwTime.Month & 0x0F) << 16);
			value += ((long)(dwTime.Year - 1900 & 0xFF) << 20);
			
			return value;
		}

		private static readonly int RawValueThreshold = 230000000;
		private static readonly int PackedTimeThreshold = 22000000;
		private static readonly int DateThreshold = 10000000;
	}
}
