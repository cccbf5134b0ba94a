using Weldalio;
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldalio.Sdk
{
    public class CommonHelpers
    {
        /// <summary>
        /// Access right required to modify the state of an event object.
        /// </summary>
        public static readonly uint EventModifyState = 0x00000002;

        /// <summary>
        /// Opens an existing named event object.
        /// </summary>
        /// <param name="dwDesiredAccess">The access to the event object.</param>
        /// <param name="bInteritHandle">If this value is TRUE, processes created by this process will inherit this handle. Otherwise, the processes do not inherit this handle.</param>
        /// <param name="lpName">The name of the event to be opened.</param>
        /// <returns>
        /// If the function succeeds, the return value is a handle to the event object.
        /// If the function fails, the return value is NULL.To get extended error information, call GetLastError.
        /// </returns>
        [DllImport("kernel32.dll", EntryPoint = "OpenEventA", SetLastError = true)]
        internal static extern IntPtr OpenEvent(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInteritHandle, string lpName);

        /// <summary>
        /// Closes an open object handle.
        /// </summary>
        /// <param name="hObject">A valid handle to an open object.</param>
        /// <returns>
        /// If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, call GetLastError.
        /// If the application is running under a debugger, the function will throw an exception if it receives either a handle value that is not valid or a pseudo-handle value.
        /// </returns>
        /// <remarks>
        /// Windows XP/2000: If the application is running under a debugger, the function will throw an exception
        /// if it receives either a handle value that is not valid or a pseudo-handle value. This can happen if you
        /// close a handle twice, or if you call CloseHandle on a handle returned by the FindFirstFile function instead
        /// of calling the FindClose function.
        /// </remarks>
        [DllImport("kernel32.dll")]
        internal static extern bool CloseHandle(IntPtr hObject);


        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        internal static T DeepCopy<T>(T source)
        {
            // Null, strings and value types come back as they are; strings are immutable and value
            // types are already copied by assignment.
            if (source == null || source is string || source.GetType().IsValueType)
            {
                return source;
            }
            // Any IList, including arrays, is returned by reference, so the copy shares the list
            // with the source.
            if (source is IList)
            {
                return source;
            }
            // Needs a public parameterless constructor; Activator.CreateInstance throws here for
            // types without one, and that throw is not caught.
            var op = Activator.CreateInstance(source.GetType());

            // Only instance fields are copied; static fields stay shared by the type.
            var fieldinfos = source.GetType().
                GetFields(
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo fi in fieldinfos)
            {
                try
                {
                    // Recursion has no cycle guard; an object graph that points back to itself
                    // recurses until the stack overflows.
                    fi.SetValue(op, CommonHelpers.DeepCopy(fi.GetValue(source)));
                }
                catch (Exception e)
                {
                    // A field that fails to copy is logged and left at its constructor default;
                    // the copy continues with the rest.
                    Weldalio.Core.Protocols.Logger.Error("深拷贝对象失败！\r\n" + e.Message, true);
                }
            }
            return (T)op;
        }

        /// <summary>
        /// 设置剪切板内容
        /// </summary>
        /// <param name="text"></param>
        public static async Task<bool> SetClipboardText(string text)
        {
            try
            {
                // The clipboard is cleared first and given a short pause before the new text is
                // set.
                Clipboard.Clear();
                await Task.Delay(10);
                Clipboard.SetText(text);
            }
            catch (Exception e)
            {
                // Any clipboard failure is reported to usage tracking and shown to the caller only
                // as false.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "CommonHelpers",
                    Business = "SetClipboardText",
                    Message = "设置剪切板字符内容",
                }, e);
                return false;
            }
            return true;
        }


        /// <summary>
        /// 日期字符串转换为DateTime
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        internal static DateTime GetDateTime(string expr, string widgetName, Period kLinePeriod)
        {
            // Over-day periods try, in order: an exact yyyyMMdd string, the first 8 characters,
            // then a tick count. For example, "20240105 0930" fails the first parse and succeeds
            // on the second.
            if (kLinePeriod.IsOverDay)
            {
                try
                {
                    return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                }
                catch (Exception e)
                {
                    try
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                        {
                            WidgetName = widgetName,
                            Business = "GetDateTime"
                        }, e);
                        // Substring throws on input shorter than 8 characters, which falls through
                        // to the tick parse.
                        return DateTime.ParseExact(expr.Substring(0, 8), "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception e2)
                    {
                        try
                        {
                            long ticks = 0;
                            // If TryParse fails, ticks stays 0 and the value converted is 0, not
                            // an error.
                            long.TryParse(expr, out ticks);
                            return Weldalio.Sdk.Misc.converter.to_datetime(ticks);
                        }
                        catch (Exception e3) { }
                    }
                }
                // Reached only when all three parses fail; the caller gets DateTime.MinValue.
                return default(DateTime);
            }
            else if (kLinePeriod.IsSecond)
            {
                try
                {
                    // A dash marks a formatted date-time string. Anything else is read as a tick
                    // count.
                    if (expr.IndexOf("-") >= 0)
                    {
                        return DateTime.ParseExact(expr, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                    }

                    long ticks = 0;
                    long.TryParse(expr, out ticks);
                    return Weldalio.Sdk.Misc.converter.to_datetime(ticks);
                }
                catch (Exception e)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = widgetName,
                        Business = "GetDateTime"
                    }, e);
                    return default(DateTime);
                }
            }
            else
            {
                try
                {
                    if (expr.IndexOf("-") >= 0)
                    {
                        return DateTime.ParseExact(expr, "yyyy-MM-dd HH:mm", CultureInfo.CurrentCulture);
                    }

                    long ticks = 0;
                    long.TryParse(expr, out ticks);
                    return Weldalio.Sdk.Misc.converter.to_datetime(ticks);
                }
                catch (Exception e)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = widgetName,
                        Business = "GetDateTime"
                    }, e);
                    // A minute-style string that fails parsing gets a date-only retry before
                    // falling back to the default.
                    try
                    {
                        return DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception e2)
                    {
                        return default(DateTime);
                    }
                }
            }
        }

        /// <summary>
        /// 计算交易日期
        /// </summary>
        /// <param name="expr"></param>
        /// <param name="kLinePeriod"></param>
        /// <returns></returns>
        internal static DateTime CalcDateTime(string expr, string widgetName, Security security, Period kLinePeriod)
        {
            // Unlike GetDateTime, the tick path goes through calc_base_time, which adjusts the
            // time for the security and period.
            DateTime t = default(DateTime);
            if (kLinePeriod.IsOverDay)
            {
                try
                {
                    t = DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                }
                catch (Exception e)
                {
                    try
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                        {
                            WidgetName = widgetName,
                            Business = "CalcDateTime"
                        }, e);

                        long ticks = 0;
                        long.TryParse(expr, out ticks);
                        t = Weldalio.Sdk.Misc.converter.calc_base_time(security, kLinePeriod, Weldalio.Sdk.Misc.converter.to_datetime(ticks));
                    }
                    catch (Exception e1)
                    {
                        // If both parse paths fail, DateTime.MinValue is returned.
                        return default(DateTime);
                    }
                }
            }
            else
            {
                try
                {
                    long ticks = 0;
                    long.TryParse(expr, out ticks);
                    t = Weldalio.Sdk.Misc.converter.calc_base_time(security, kLinePeriod, Weldalio.Sdk.Misc.converter.to_datetime(ticks));
                }
                catch (Exception e)
                {
                    try
                    {
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                        {
                            WidgetName = widgetName,
                            Business = "CalcDateTime"
                        }, e);

                        t = DateTime.ParseExact(expr, "yyyyMMdd", CultureInfo.CurrentCulture);
                    }
                    catch (Exception e1)
                    {
                        return default(DateTime);
                    }
                }
            }
            return t;
        }


		public static void ParsingCandleData(CandleReplyDataV2 candle_replied, Security security, bool needCalcTime, string widgetName, Period kLinePeriod, SortedDictionary<DateTime, Dictionary<Weldalio.Core.Field, FieldValue>> outData)
		{
			// NaN means no earlier close has been seen yet, so the first candle keeps its own
			// prev_close.
			double lastValid = double.NaN;
			// Stays at MaxValue until the first candle of a futures, spot or foreign market has
			// been processed.
			DateTime lastClose_ = DateTime.MaxValue;

			try
			{
				for (int i = 0; i < candle_replied.data.Count; ++i)
				{
					var item = candle_replied.data[i];
					DateTime t;
					if (candle_replied.period.IsMinute)
					{
						t = Weldalio.Core.Protocols.WeldalioHelper.UnixTimeStampToDateTime(item[QuoteFields.date_time].ValueAsInt64());
						if (MarketTypeExtension.IsFutureOrSpot(security.Market) || MarketTypeExtension.IsOneOfForeign(security.Market))
						{
							// Only the last candle of a multi-candle reply is rounded to the next
							// minute boundary. It is passed the previous candle's time.
							if (i == candle_replied.data.Count - 1 && candle_replied.data.Count > 1)
							{
								t = Weldalio.Sdk.Misc.converter.GetNextRoundMinuteTime(security, t, lastClose_, Weldalio.Sdk.Misc.converter.GetMinutes(kLinePeriod));
							}
							// Only futures, spot and foreign markets track the previous candle
							// time.
							lastClose_ = t;
						}
					}
					else
					{
						string s = item[QuoteFields.date_time].ValueAsString();
						t = needCalcTime ? CalcDateTime(s, widgetName, security, kLinePeriod) : GetDateTime(s, widgetName, kLinePeriod);
						// The last candle always goes through CalcDateTime, whatever needCalcTime
						// says.
						if (i == candle_replied.data.Count - 1)
						{
							t = CalcDateTime(s, widgetName, security, kLinePeriod);
						}
					}

					// Each candle's prev_close is overwritten with the previous candle's close;
					// this also changes the reply item itself.
					if (!double.IsNaN(lastValid))
					{
						item[QuoteFields.prev_close] = new FieldValue(lastValid);
					}
					lastValid = item[QuoteFields.close].ValueAsDouble();
					// Candles that map to the same time merge into one entry, and later fields
					// overwrite earlier ones.
					if (!outData.ContainsKey(t))
						outData.Add(t, new Dictionary<Weldalio.Core.Field, FieldValue>());
					foreach (var kvp in item)
					{
						Dictionary<Weldalio.Core.Field, FieldValue> find = null;
						if (outData.TryGetValue(t, out find))
						{
							outData[t][kvp.Key] = kvp.Value;
						}
						else
						{
							find = new Dictionary<Weldalio.Core.Field, FieldValue>();
							find[kvp.Key] = kvp.Value;
							outData[t] = find;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// An exception stops the loop; candles parsed before it stay in outData.
				Weldalio.Core.Protocols.Logger.Error(ex.Message, true);
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
				{
					WidgetName = widgetName,
					Business = "ParsingCandleData",
					Message = "解析k线数据异常"
				}, ex);
			}
		}
		/// <summary>
		/// Depth-first search that returns the first descendant of type T whose Name matches; dep
		/// itself is not tested.
		/// </summary>
		public static T FindVisualChild<T>(DependencyObject dep, string name) where T : class
		{
			int childrenCount = VisualTreeHelper.GetChildrenCount(dep);
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(dep, i);
				// A matching type with a different name still has its subtree searched below.
				if (child != null && child is T)
				{
					var childTemp = child as FrameworkElement;
					if (childTemp?.Name == name)
						return child as T;
				}
				T result = FindVisualChild<T>(child, name);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// 获取图片
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="cacheOption"></param>
		/// <param name="createOptions"></param>
		/// <returns></returns>
		public static BitmapImage GetBitmapImageWithDelay(Uri uri, BitmapCacheOption cacheOption = BitmapCacheOption.OnLoad, BitmapCreateOptions createOptions = BitmapCreateOptions.DelayCreation)
		{
			BitmapImage bitmapImage = new BitmapImage();
			try
			{
				// EndInit runs in finally, so it is also called after a failed setup and can throw
				// there.
				bitmapImage.BeginInit();
				bitmapImage.UriSource = uri;
				bitmapImage.CacheOption = cacheOption;
				// With DelayCreation the image is decoded on first use, so a bad URI may only fail
				// at that point.
				bitmapImage.CreateOptions = createOptions;
			}
			catch (Exception ex)
			{
				Weldalio.Core.Protocols.Logger.Error("GetBitmapImageWithDelay error, Message: " + ex.Message, true);
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
				{
					WidgetName = "CommonHelpers",
					Business = "GetBitmapImageWithDelay",
					Message = "创建图片异常"
				}, ex);
			}
			finally
			{
				bitmapImage.EndInit();
			}

			return bitmapImage;
		}

        /// <summary>
        /// 辗转相除法求最大公约数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int GetGreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm. For example, (12, 18) becomes (18, 12), then (12, 6), then (6,
            // 0), giving 6.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }
		public static int GetLeastCommonMultiple(int a, int b)
		{
			// A zero input gives 0 rather than dividing by a zero GCD.
			if (a == 0 || b == 0)
				return 0;

            // a*b is computed before the division, so large inputs can overflow int. For example,
            // (4, 6) gives 24 / 2 = 12.
            return a * b / GetGreatestCommonDivisor(a, b);
		}
	}
}
