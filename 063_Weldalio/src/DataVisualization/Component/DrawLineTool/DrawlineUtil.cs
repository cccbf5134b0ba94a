/*
 * Groups static helpers for the drawing tools. The geometry helpers extend a line through given
 * points to the edges of a plot rectangle, intersect two lines, measure point-to-line distance and
 * project a point along a direction. A price helper snaps a price to a tick step. An async wrapper
 * sends HTTP requests with a cookie from CookieManager and a cached "source" header. The geometry
 * methods only report results through their return value or ref/out parameters. The request method
 * is the only one that touches shared state, through _source.
 */
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    public static class DrawlineUtil
    {
        /// <summary>
        /// Built on the first request as { "source": "futures-pc_" + exe version } and reused by
        /// every later request.
        /// </summary>
        private static Dictionary<string, string> _source;

        #region 几何、数学相关

        /// <summary>
        /// 根据两点坐标计算线段端点
        /// </summary>
        public static void GetSeglineByTwoPoints(Rect plotArea, Point ptStart, Point ptEnd, ref Point ptLeft, ref Point ptRight)
        {
            // Stretches the line in place so its ends lie on the plot-area border. ptLeft moves
            // back to the left edge or the top/bottom edge, and ptRight moves forward to the right
            // edge or the bottom/top edge. The points are swapped in from ptStart/ptEnd only when
            // ptStart lies to the right; otherwise the incoming ptLeft/ptRight values are used.
            if (ptStart.X > ptEnd.X)
            {
                // 交换两个点
                ptLeft = ptEnd;
                ptRight = ptStart;
            }
            // k is the slope's magnitude only. Which way the line runs is decided afterwards by
            // comparing the two Y values.
            var k = Math.Abs((ptLeft.Y - ptRight.Y) / (ptLeft.X - ptRight.X));
            // Horizontal line: it spans the full width and keeps its Y. For example, with Left 10
            // and Width 200 the ends become X 10 and X 210.
            if (ptLeft.Y == ptRight.Y)
            {
                ptLeft.X = plotArea.Left;
                ptRight.X = ptLeft.X + plotArea.Width;
                return;
            }

            if (ptLeft.Y < ptRight.Y)//正斜率
            {
                {
                    // kt is the vertical change from ptLeft back to the left edge. If that stays
                    // within the top edge, the line enters at the left edge; otherwise it enters
                    // at the top. Example: area (0,0,100,100), ptLeft (20,30), ptRight (40,50)
                    // gives k=1 and kt=20≤30, so ptLeft becomes (0,10).
                    var kt = k * (ptLeft.X - plotArea.Left);
                    if (kt <= ptLeft.Y - plotArea.Top)//保证线段的起点有一部分在plotarea中
                    {
                        ptLeft.X = plotArea.Left;
                        ptLeft.Y = ptLeft.Y - kt;
                    }
                    else
                    {
                        ptLeft.X = ptLeft.X - (ptLeft.Y - plotArea.Top) / k;
                        ptLeft.Y = plotArea.Top;
                    }
                    if (ptLeft.X < plotArea.Left)
                    {
                        ptLeft.X = plotArea.Left;
                    }
                    {
                        //  求 ptRight.  X轴表示时间，score
                        var dDeltaY = (plotArea.Bottom - ptRight.Y) / k;

                        if (dDeltaY <= (plotArea.Right - ptRight.X))
                        {
                            ptRight.Y = plotArea.Bottom;
                            ptRight.X += dDeltaY;
                        }
                        else
                        {
                            ptRight.Y += (plotArea.Right - ptRight.X) * k;
                            ptRight.X = plotArea.Right;
                        }
                    }
                }
            }
            else//负斜率
            {
                {
                    // Mirror of the branch above for Y falling to the right: the bottom edge
                    // replaces the top on the left side, and the top replaces the bottom on the
                    // right side. Y is also clamped to Bottom.
                    var kt = k * (ptLeft.X - plotArea.Left);
                    if (kt <= plotArea.Bottom - ptLeft.Y)//保证线段的起点有一部分在plotarea中
                    {
                        ptLeft.X = plotArea.Left;
                        ptLeft.Y = ptLeft.Y + kt;
                    }
                    else
                    {
                        ptLeft.X = ptLeft.X - (plotArea.Bottom - ptLeft.Y) / k;
                        ptLeft.Y = plotArea.Bottom;
                    }
                    if (ptLeft.X < plotArea.Left)
                    {
                        ptLeft.X = plotArea.Left;

                    }
                    if (ptLeft.Y > plotArea.Bottom)
                    {
                        ptLeft.Y = plotArea.Bottom;
                    }
                    {
                        //  求 ptRight.  X轴表示时间，score
                        var dDeltaY = (ptRight.Y - plotArea.Top) / k;

                        if (dDeltaY <= (plotArea.Right - ptRight.X))
                        {
                            ptRight.Y = plotArea.Top;
                            ptRight.X += dDeltaY;
                        }
                        else
                        {
                            ptRight.Y = ptRight.Y - (plotArea.Right - ptRight.X) * k;
                            ptRight.X = plotArea.Right;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same clipping as GetSeglineByTwoPoints, but anchored at ptStart with slope magnitude k.
        /// The incoming ptLeft/ptRight only decide ordering and which way Y runs. Example, positive
        /// branch: area (0,0,100,100), k=0.5, ptStart (40,60) gives ptLeft (0,40). Then
        /// (100-60)/0.5=80&gt;60, so ptRight becomes (100,90).
        /// </summary>
        public static void GetSeglineByOnePointAndK(Rect plotArea, double k, Point ptStart, ref Point ptLeft, ref Point ptRight)
        {
            if (ptLeft.X > ptRight.X)
            {
                //交换左右两个点
                var p = ptLeft;
                ptLeft = ptRight;
                ptRight = p;
            }
            double klimit = plotArea.Left;
            // Horizontal line: full width at ptStart's Y, whatever Y the incoming points had.
            if (ptLeft.Y == ptRight.Y)
            {
                ptLeft.X = klimit;
                ptRight.X = ptLeft.X + plotArea.Width;
                ptLeft.Y = ptStart.Y;
                ptRight.Y = ptStart.Y;
                return;
            }
            if (ptLeft.Y < ptRight.Y)//正斜率
            {
                var kt = k * (ptStart.X - klimit);
                if (kt <= ptStart.Y - plotArea.Top)//保证线段的起点有一部分在plotarea中
                {
                    ptLeft.X = klimit;
                    ptLeft.Y = ptStart.Y - kt;
                }
                else
                {
                    ptLeft.X = ptStart.X - (ptStart.Y - plotArea.Top) / k;
                    ptLeft.Y = plotArea.Top;
                }

                if (ptLeft.X < klimit)
                {
                    ptLeft.X = klimit;
                }

                var dDeltaY = (plotArea.Bottom - ptStart.Y) / k;

                if (dDeltaY <= (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptStart.X + dDeltaY;
                }
                else
                {
                    ptRight.Y = ptStart.Y + (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
            else//负斜率
            {
                var kt = k * (ptStart.X - klimit);
                if (kt <= plotArea.Bottom - ptStart.Y)//保证线段的起点有一部分在plotarea中
                {
                    ptLeft.X = klimit;
                    ptLeft.Y = ptStart.Y + kt;
                }
                else
                {
                    ptLeft.X = ptStart.X - (plotArea.Bottom - ptStart.Y) / k;
                    ptLeft.Y = plotArea.Bottom;
                }

                if (ptLeft.X < klimit)
                {
                    ptLeft.X = klimit;
                }
                if (ptLeft.Y > plotArea.Bottom)
                {
                    ptLeft.Y = plotArea.Bottom;
                }

                var dDeltaY = (ptStart.Y - plotArea.Top) / k;

                if (dDeltaY <= (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptStart.X + dDeltaY;
                }
                else
                {
                    ptRight.Y = ptStart.Y - (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
        }

        /// <summary>
        /// Intersects the infinite lines through p1-p2 and p3-p4 using y = Kx + b. It returns false
        /// for equal slopes or when both lines are vertical. Example: (0,0)-(2,2) gives K1=1, b1=0,
        /// and (0,4)-(4,0) gives K2=-1, b2=4, so x=(0-4)/(-1-1)=2 and y=2.
        /// </summary>
        public static bool TryGetTwoLineInteractionPoint(Point p1, Point p2, Point p3, Point p4, out Point interaction)
        {
            var K1 = (p2.Y - p1.Y) / (p2.X - p1.X);
            var K2 = (p4.Y - p3.Y) / (p4.X - p3.X);
            if (K1 == K2 || (p1.X == p2.X && p3.X == p4.X))
            {
                interaction = default;
                return false;
            }

            double x = 0;
            double y = 0;
            // A vertical line has an infinite K, so its X is taken directly and the other line's
            // equation gives Y.
            if (p1.X == p2.X) // 线1为垂直线
            {
                var b2 = p3.Y - p3.X * K2;
                x = p1.X;
                y = x * K2 + b2;
            }
            else if (p3.X == p4.X) // 线2为垂直线
            {
                var b1 = p1.Y - p1.X * K1;
                x = p3.X;
                y = x * K1 + b1;
            }
            else
            {
                var b1 = p1.Y - p1.X * K1;
                var b2 = p3.Y - p3.X * K2;
                x = (b1 - b2) / (K2 - K1);
                y = K1 * x + b1;
            }
            interaction = new Point(x, y);
            return true;
        }

        /// <summary>
        /// 计算点到直线的最短距离
        /// </summary>
        /// <param name="k">直线斜率</param>
        /// <param name="point1">直线上的某个点</param>
        /// <param name="point2">直线上另一点</param>
        /// <param name="point3">目标点</param>
        /// <returns>距离</returns>
        public static double GetMinDistance(double k, Point point1, Point point2, Point point3)
        {
            // The caller supplies k; it isn't derived from the points. A vertical line (equal X)
            // uses plain horizontal distance. Example: k=1, point1 (0,0), point3 (0,2) gives b=0
            // and |0-2+0|/√2 ≈ 1.414.
            double distance;
            if (point1.X == point2.X)
            {
                distance = Math.Abs(point3.X - point1.X);
            }
            else
            {
                var b = point1.Y - k * point1.X;
                distance = Math.Abs(k * point3.X - point3.Y + b) / Math.Sqrt(k * k + 1);
            }
            return distance;
        }


        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            // Returns the point at distance |p0p1| from p0 along the line through p0 and p2. It
            // heads toward p2 when p1 lies left of p0, and away from p2 otherwise. Example: p0
            // (0,0), p2 (10,0), p1 (-3,4) gives d2=5 and a unit vector (1,0), so the result is
            // (5,0).
            var d1 = Math.Sqrt((p2.X - p0.X) * (p2.X - p0.X) + (p2.Y - p0.Y) * (p2.Y - p0.Y));//求P0,P2两点之间的距离
            var d2 = Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));//求P0到P1的距离
            Point tan = new Point((p2.X - p0.X) / d1, (p2.Y - p0.Y) / d1);//求出方向向量

            return p1.X < p0.X
                ? new Point
                {
                    X = p0.X + tan.X * d2,//计算出P3
                    Y = p0.Y + tan.Y * d2
                }
                : new Point
                {
                    X = p0.X - tan.X * d2,//计算出P3
                    Y = p0.Y - tan.Y * d2
                };
        }

        /// <summary>
        /// Snaps price to a multiple of priceStep. A price already on the grid, or a zero step, is
        /// returned as is. Otherwise a sell rounds toward zero and a buy adds one more step.
        /// Example: 10.07 with step 0.05 gives count=(int)201.4=201 and r=10.05, so a buy returns
        /// 10.10 and a sell returns 10.05.
        /// </summary>
        public static decimal GetNearestPrice(double price, double priceStep, bool isBuy)
        {
            var p = price.ToDecimal();
            var step = priceStep.ToDecimal();
            if (step == 0) return p;
            if (p % step == 0) return p;

            var count = (int)(price / priceStep);
            var r = step * count;
            return isBuy ? r + step : r;
        }

        /// <summary>
        /// Goes through the current-culture string form. Any failed parse yields 0, e.g. a very
        /// small value printed in exponent form such as "1E-07" is rejected by the default number
        /// style.
        /// </summary>
        public static decimal ToDecimal(this double dValue)
        {
            decimal.TryParse(dValue.ToString(), out var result);
            return result;
        }

        #endregion
        /// <summary>
        /// 更新 http 通用方法
        /// </summary>
        public static async Task<string?> DrawlineHttpCommonRequestAsync(HttpHelper.Method method, string url, string contentType, string? data = null)
        {
            try
            {
                //  先获取 cookie 如果为空就重新请求一次
                var cookie = CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(cookie))
                {
                    cookie = await CookieManager.ForceGetCookie();
                }

                //  source 版本传过来
                if (_source == null || _source.Count == 0)
                {
                    var version = ApplicationHelper.GetExeVersion();
                    _source = new Dictionary<string, string>()
                    {
                        { "source", $"futures-pc_{version}" }
                    };
                }

                var result = string.Empty;
                // Every verb uses a 4-second timeout and sends the same cookie and source header.
                // A method value not listed here leaves result empty, so the call returns null.
                switch (method)
                {
                    case HttpHelper.Method.GET:
                        {
                            result = await HttpHelper.HttpGetStringAsync(url, contentType, Timeout: 4 * 1000, Headers: null, Cookie: cookie, source: _source);
                        }
                        break;
                    case HttpHelper.Method.POST:
                        {
                            result = await HttpHelper.HttpPostStringAsync(url, data!, contentType, Timeout: 4 * 1000, Headers: null, Cookie: cookie, source: _source);
                        }
                        break;
                    case HttpHelper.Method.PUT:
                        {
                            result = await HttpHelper.HttpPutStringAsync(url, data!, contentType, Timeout: 4 * 1000, Headers: null, Cookie: cookie, source: _source);
                        }
                        break;
                    case HttpHelper.Method.DELETE:
                        {
                            result = await HttpHelper.HttpDeleteStringAsync(url, data!, contentType, Timeout: 4 * 1000, Headers: null, Cookie: cookie, source: _source);
                        }
                        break;
                }

                // An empty body is reported as null, so callers only need a null check.
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
                return null;
            }
            catch
            {
                throw;
            }
        }
    }
}
