/*
 * Builds a price axis for a candle chart from a low value X0 and a high value Xn, all inside the
 * constructor, and leaves the results in public fields. A step is taken from the ascending table
 * so that about five steps span the range, and the bounds are padded by a fifth of a step.
 * user_layout is then filled with the segment heights between the padded bounds. Its last entry is
 * the part above the highest step line m_zn, and the entries before it are whole steps, with any
 * leftover first.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class calc_candle_axis_info
    {
         public double m_maxprice;                // 最大值
         public double m_minprice;                // 最小值
         public double m_interval;                // 价格间隔(字段与参数定义一致,临时变量) 
         public double m_zn;
         public int m_intercount;

         public List<double> user_layout = new List<double>();
         private static double[] candle_axis_intervals = { 0.0001, 0.0002, 0.0003, 0.0004, 0.0005, 0.0006, 0.0007, 0.0008, 0.0009, 0.001, 0.002, 0.003, 0.004, 0.005, 0.006, 0.007, 0.008, 0.009, 0.01, 0.015, 0.02, 0.025, 
        0.03, 0.035, 0.04, 0.045, 0.05, 0.055, 0.06, 0.065, 0.07, 0.075, 0.08, 0.085, 0.09, 0.095, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 
        100000, 200000 };

        public calc_candle_axis_info(double X0, double Xn)
        {
            SetAxisInfo(X0, Xn);
        }

        private void SetAxisInfo(double X0, double Xn)
        {
            if (double.IsNaN(X0)
                || double.IsNaN(Xn))
            {
                // With a NaN bound nothing is set: the numeric fields stay 0 and user_layout stays
                // empty.
                return;
            }
            else
            {
                if (X0 == Xn)
                {
                    // Equal bounds would give a zero span, so the axis is built from 0 up to Xn
                    // instead.
                    X0 = 0;
                }
            }
            double temVal = (Xn - X0) / 5.0;
            double defaultInterval = 0.0;
            int index = 0;
            foreach (double interval in candle_axis_intervals)
            {
                // Keeps the largest entry not above a fifth of the span, with a 0.000001
                // tolerance. X0=10, Xn=20 gives 2 and a step of 2, and a span beyond the table
                // keeps 200000.
                if (System.Math.Abs(temVal) + 0.000001 < interval)
                {
                    break;
                }
                defaultInterval = interval;
                index++;
            }

            if (index == 0)
            {
                defaultInterval = candle_axis_intervals[0];
            }

            m_interval = defaultInterval;         
            // For 10..20 this gives m_zn = 20 and m_intercount = 5, with padded bounds 9.6 and
            // 20.4.
            m_zn = System.Math.Floor(Xn / defaultInterval) * defaultInterval;
            m_intercount = (int)System.Math.Ceiling((Xn - X0) / defaultInterval);

            // 归一起止值
            m_maxprice = Xn + defaultInterval / 5.0;
            m_minprice = X0 - defaultInterval / 5.0;

            double zn = m_maxprice - m_zn;
            user_layout.Add(m_maxprice - m_zn);
            double yuzhi = m_maxprice - m_minprice - zn;

            // Continuing the example, the remainder 10.4 is split into five steps of 2 and a
            // leftover 0.4, giving [0.4,2,2,2,2,2,0.4]. The 50-entry cap stops the loop for
            // extreme ranges.
            while (yuzhi>0 && m_interval >0)
            {
                if (yuzhi > m_interval)
                {
                    user_layout.Insert(0, m_interval);
                    yuzhi = yuzhi - m_interval;
                }
                else
                {
                    user_layout.Insert(0, yuzhi);
                    yuzhi = 0;
                }

                // 数字太大，太小会导致循环不能终止
                if (user_layout.Count > 50)
                {
                    return;
                }
            }
        }
    }
}
