/*
 * Shared chart helpers. They format text with one shared Typeface and turn layout weights into a
 * list of fractions that starts with 0. They check for new-stock codes that begin with N in the
 * two listed A-share markets. They round coordinates to whole or half pixels, clamping negatives
 * to 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.Charting
{
    public static class Misc
    {
        public static readonly Typeface tf = new Typeface(Weldalio.UI.Theme.DefaultFontFamily,
            FontStyles.Normal,
            FontWeights.Normal,
            FontStretches.Normal);
        /// <summary>
        /// 制作格式化了的文本
        /// </summary>
        /// <param name="text"></param>
        /// <param name="brush"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static FormattedText make_formatted_text(
            String text,
            Brush brush,
            Double size)
        {
            // Uses the current culture, left-to-right flow and the shared tf typeface at the given
            // em size.
            return new FormattedText(text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                tf,
                size,
                brush);
        }

        /// <summary>
        /// Two 11-entry tables: widths fall from 37 to 1 and intervals from 7 to 0.
        /// </summary>
        public static readonly Double[] point_widths = new Double[] { 37, 27, 19, 13, 9, 7, 5, 3, 1, 1, 1 };
        public static readonly Double[] point_intervals = new Double[] { 7, 6, 5, 4, 3, 3, 2, 2, 2, 1, 0 };
       
        public static List<Double> average_layout(uint segment_count)
        {
            List<Double> ratios = new List<double>();
            // Returns segment_count + 1 entries: a leading 0, then equal shares. Example: 4 gives
            // [0, 0.25, 0.25, 0.25, 0.25]; 0 gives just [0].
            ratios.Add(0);
            for (Double n = 0; n < segment_count; n++)
            {
                ratios.Add(1/(Double)segment_count);
            }
            return ratios;
        }

        public static List<Double> convert_to_actual_layout_ex(List<Double> user_layout)
        {
            // Always normalizes into a new list with a leading 0 and leaves the caller's list as
            // it was. Example: [2, 1, 1] gives [0, 0.5, 0.25, 0.25]. If nonempty values sum to 0,
            // the divisions yield NaN or infinity.
            Double percentage_sum = 0;
            foreach (Double percent in user_layout)
            {
                percentage_sum += percent;
            }

            List<Double> ret = new List<double>();
            ret.Insert(0, 0);

            foreach (Double percent in user_layout)
            {
                ret.Add(percent / percentage_sum);
            }
            user_layout = ret;

            return ret;
        }
        public static Boolean IsNewStock(String code, Weldalio.Core.Security security)
        {
            // The checks run in order, so code[0] is read only for a non-empty code and only from
            // a usable security.
            if (security.IsBad || String.IsNullOrEmpty(code))
            {
                return false;
            }
            if ((security.market.IsNotOneOf(Weldalio.Sdk.Markets.ShanghaiStockA, Weldalio.Sdk.Markets.ShenzhenStockA)))
            {
                return false;
            }
            if (code[0] != 'N')
            {
                return false;
            }
            return true;
        }
        ////转换百分比布局 和为1
        public static List<Double> convert_to_actual_layout(List<Double> user_layout)
        {
            Double percentage_sum = 0;
            foreach (Double percent in user_layout)
            {
                percentage_sum += percent;
            }
            // Sums within 0.99 to 1.001 count as complete. In this branch and the next, the
            // caller's list itself is changed in place and returned.
            if (percentage_sum <= 1.001 && percentage_sum >= 0.99)
            {
                user_layout.Insert(0, 0);
                return user_layout;
            }
            else if (percentage_sum < 0.99)
            {
                // Example: [0.5, 0.3] becomes [0, 0.5, 0.3, 0.2], the last entry filling the
                // remainder to 1.
                user_layout.Insert(0, 0);
                user_layout.Add(1.0 - percentage_sum);
                return user_layout;
            }
            else
            {
                // Sums above 1.001 are scaled down into a new list; example: [1, 1] gives [0, 0.5,
                // 0.5].
                List<Double> ret = new List<double>();
                ret.Insert(0, 0);

                foreach (Double percent in user_layout)
                {
                    ret.Add(percent / percentage_sum);
                }
                user_layout = ret;

                return ret;
            }
        }

        public static List<Double> convert_to_actual_layout(List<Double> user_layout, Double percentage_sum)
        {
            // Divides by the sum the caller passes instead of computing it, so the result adds up
            // to 1 only when that sum matches the entries.
            List<Double> ret = new List<double>();
            ret.Insert(0, 0);
            foreach (Double percent in user_layout)
            {
                ret.Add(percent / percentage_sum);
            }
            user_layout = ret;
            return ret;
            
        }
        public static Point fix_point(Point p)
        {
            p.X = fix_position_value(p.X);
            p.Y = fix_position_value(p.Y);
            return p;
        }
        public static Double fix_position_value(Double native)
        {
            // The Int32 cast truncates toward zero, then negatives clamp to 0: 12.9 gives 12 and
            // -3.7 gives 0.
            Double ret = (Int32)native;
            if (ret >= 0)
                return ret;
            return 0;
        }
        private static readonly double drawing_corrector = 0.5;
        public static Double fix_delta_value(Double native)
        {
            // Truncates, then subtracts 1: 5.8 gives 4, and anything below 2 gives 0.
            Double ret = (Int32)native-1;
            if (ret >= 0)
                return ret;
            return 0;
        }
        public static Double fix_delta_yvalue(Double native)
        {
            // Truncates and adds the half-pixel drawing_corrector; results under 2 return 0.
            // Example: 7.8 gives 7.5, while 1.9 gives 1.5 and so 0.
            Double ret = (Int32)native + drawing_corrector;
            if (ret-1 >= 1)
                return ret;
            return 0;
        }
    }
}
