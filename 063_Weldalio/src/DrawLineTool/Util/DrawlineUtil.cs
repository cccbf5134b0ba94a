/*
 * Static helpers for the chart drawing-line tools. They stretch a two-point or point-and-slope
 * line to the edges of a plot rectangle, intersect lines, measure point-to-line distance, snap
 * prices to a tick step, and build WPF text, dash, pixel-alignment and screenshot output. The
 * cloud-sync path runs in three steps: DrawlineHttpCommonRequestAsync makes the HTTP call,
 * GetResponseJsonData checks status_code and pulls out data, and GetResponseDrawlineData turns
 * that data into a line_id-to-version map. Every request passes the shared _source dictionary,
 * which is filled only when it is null or empty. The image helpers download or render PNG files
 * and load them into frozen BitmapImage objects.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Util;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using Weldalio.CompositeControl;
using System.Net.Http;
using Jalsavan.Sdk;
using System.Text.Json.Nodes;
using System.Windows.Media.Imaging;
using System.IO;
using Weldalio.BusinessModule;

namespace Weldalio.DrawLineTool.Util
{
    public static class DrawlineUtil
    {
        /// <summary>
        /// Extra request data passed with every cloud call. It is built on the first request with
        /// the key "source" and a value made of the product name, an underscore and the executable
        /// version, then reused while it is non-empty.
        /// </summary>
        private static Dictionary<string, string> _source;
        private static bool _isDarkThemeColor;
        /// <summary>
        /// The getter re-reads the current theme on every access and returns true for any theme
        /// name other than ThemeLight, so a value assigned through the setter lasts only until the
        /// next read.
        /// </summary>
        public static bool IsDarkThemeColor
        {
            get
            {
                _isDarkThemeColor = !ResourcesManager.Current.ThemeName.Equals("ThemeLight");
                return _isDarkThemeColor;
            }
            set
            {
                _isDarkThemeColor = value;
            }
        }
        private static readonly string _productName = "futures-pc";
        /// <summary>
        /// Read once when the class is initialised; DrawlineHttpCommonRequestAsync asks
        /// ApplicationHelper again when this came back null or empty.
        /// </summary>
        private static readonly string _windowVersion = ApplicationHelper.GetExeVersion();
        /// <summary>
        /// Half-pixel offset that fix_delta_value adds to a truncated coordinate, so an odd-width
        /// horizontal or vertical line is centred on a device pixel instead of straddling two.
        /// </summary>
        public static readonly double corrector = 0.5;

        public static readonly double NoneAxisWidth = 5;
        public static readonly double LeftAxisWidth = 58;
        public static readonly double RightAxisWidth = 58;
        public static readonly double TitleBarHeight = 20;

        public static readonly double XAxisHeight = 20;
        public static readonly double XAxisHideBottomMargin = 8;
        public static readonly double IndexTopInterval = 2;

        /// <summary>
        /// Shared normal-weight typeface in the theme's default font, used by GetFormattedText for
        /// every text it builds.
        /// </summary>
        public static readonly Typeface tf = new Typeface(Theme.DefaultFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        /// <summary>
        /// 根据两个点获得一个线段
        /// 包括延长线段和当且进度条只能确定的线段在内
        /// </summary>
        /// <param name="plotArea">绘制的区域</param>
        /// <param name="ptStart">起点</param>
        /// <param name="ptEnd">终点</param>
        /// <param name="ptLeft">最终获得线段中比较靠近坐标原点的点</param>
        /// <param name="ptRight">获得的线段上比较靠近右边界的店</param>
        public static void GetSeglineByTwoPoints(Rect plotArea, Point ptStart, Point ptEnd, ref Point ptLeft, ref Point ptRight)
        {
            // Orders the endpoints so that ptLeft has the smaller X. When ptStart is not to the
            // right of ptEnd, the ptLeft and ptRight values passed in are used as they are.
            if (ptStart.X > ptEnd.X)
            {
                ptLeft = ptEnd;
                ptRight = ptStart;
            }
            // Absolute slope. WPF Y grows downward, so the branches below choose the direction
            // from which end is higher rather than from the sign of k.
            double k = Math.Abs((ptLeft.Y - ptRight.Y) / (ptLeft.X - ptRight.X));
            // A horizontal line keeps its Y and is stretched across the full plot width, which
            // also keeps k = 0 out of the divisions below.
            if (ptLeft.Y == ptRight.Y)
            {
                ptLeft.X = plotArea.Left;
                ptRight.X = ptLeft.X + plotArea.Width;
                return;
            }
            double tmpDeltaX;
            //线段左端靠上的情况
            if (ptLeft.Y < ptRight.Y)
            {
                // k times the horizontal distance to the left edge is how far Y falls while
                // travelling back to that edge. Example: with a plot area of 0..100 on both axes,
                // ptLeft (20,30), ptRight (40,50) and k = 1, this gives 20, which fits in the 30
                // above ptLeft, so ptLeft becomes (0,10).
                double deltaX = k * (ptLeft.X - plotArea.Left);
                if (deltaX <=
                    (ptLeft.Y - plotArea.Top)) //左边界挡住直线
                {
                    ptLeft.X = plotArea.Left;
                    ptLeft.Y = ptLeft.Y - deltaX;
                }
                else //上边界挡住了直线，线段的起始端点在上边界上或者左边界上
                {
                    // Otherwise the line reaches the top edge first, so X moves back by the
                    // vertical room divided by k and Y is pinned to Top.
                    ptLeft.X = ptLeft.X - (ptLeft.Y - plotArea.Top) / k;
                    ptLeft.Y = plotArea.Top;
                }
                // Clamps only X; Y keeps the value computed above.
                if (ptLeft.X < plotArea.Left)
                {
                    ptLeft.X = plotArea.Left;
                }

                //默认线段的右端要么碰上右边，要么碰上下边    
                //线段右端碰上了下边    
                tmpDeltaX = (plotArea.Bottom - ptRight.Y) / k;
                //下边界挡住直线
                if (tmpDeltaX <=
                    (plotArea.Right - ptRight.X))
                {
                    // The bottom edge is reached first. In the example above, (100 - 50) / 1 = 50
                    // is within the 60 left before Right, so ptRight ends at (90,100).
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptRight.X + tmpDeltaX;
                }
                else //右边界挡住直线
                {
                    // The right edge is hit first: Y moves further down by the remaining
                    // horizontal room times k, and X is pinned to Right.
                    ptRight.Y = ptRight.Y + ((plotArea.Right - ptRight.X) * k);
                    ptRight.X = plotArea.Right;
                }
            }
            else
            {  //线段左端靠下的情况
                // Mirror of the branch above for a line rising to the right: the left end moves
                // down toward Bottom and the right end up toward Top.
                double deltaX = k * (ptLeft.X - plotArea.Left);

                if (deltaX <= (plotArea.Bottom - ptLeft.Y))   //左边界挡住线段
                {
                    ptLeft.X = plotArea.Left;
                    ptLeft.Y = ptLeft.Y + deltaX;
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

                // Keeps the left end from ending below the plot area.
                if (ptLeft.Y > plotArea.Bottom)
                {
                    ptLeft.Y = plotArea.Bottom;
                }

                // Horizontal distance the right end needs to climb to Top. If it fits within the
                // room to Right, the line leaves through the top edge; otherwise it leaves through
                // the right edge.
                tmpDeltaX = (ptRight.Y - plotArea.Top) / k;
                //线段右端上边界挡住线段
                if (tmpDeltaX <=
                    (plotArea.Right - ptRight.X))
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptRight.X + tmpDeltaX;
                }
                else
                {
                    ptRight.Y = ptRight.Y - ((plotArea.Right - ptRight.X) * k);
                    ptRight.X = plotArea.Right;
                }
            }


        }
        /// <summary>
        /// 根据一个点和斜率获得一个线段
        /// 包括延长线段和当且进度条只能确定的线段在内,分析思路与上一个函数基本一致
        /// </summary>
        public static void GetSeglineByOnePointAndK(Rect plotArea, double k, Point ptStart, ref Point ptLeft, ref Point ptRight)
        {
            // Only the vertical order of ptLeft and ptRight is used below, to decide whether the
            // line falls or rises to the right. Both endpoints are then rebuilt from ptStart and
            // k, with k used as a positive magnitude.
            if (ptLeft.X > ptRight.X)
            {
                Point p = ptLeft;
                ptLeft = ptRight;
                ptRight = p;
            }

            double left = plotArea.Left;
            // With ptLeft and ptRight at the same height, the result is a horizontal line through
            // ptStart spanning the whole plot width, whatever k is.
            if (ptLeft.Y == ptRight.Y)
            {
                ptLeft.X = left;
                ptRight.X = ptLeft.X + plotArea.Width;
                ptLeft.Y = ptStart.Y;
                ptRight.Y = ptStart.Y;
                return;
            }
            double tmpDeltaX;
            //线段左端靠上的情况
            if (ptLeft.Y < ptRight.Y)
            {
                // Same edge tests as GetSeglineByTwoPoints, but measured from ptStart. Example:
                // plot area 0..100, ptStart (50,50), k = 0.5 on a falling line. 25 fits in the 50
                // above ptStart, so ptLeft = (0,25). On the right, (100 - 50) / 0.5 = 100 exceeds
                // the 50 to Right, so ptRight = (100,75).
                double deltaX = k * (ptStart.X - left);
                if (deltaX <=
                    (ptStart.Y - plotArea.Top)) //左边界挡住直线
                {
                    ptLeft.X = left;
                    ptLeft.Y = ptStart.Y - deltaX;
                }
                else //上边界挡住了直线，线段的起始端点在上边界上或者左边界上
                {
                    ptLeft.X = ptStart.X - (ptStart.Y - plotArea.Top) / k;
                    ptLeft.Y = plotArea.Top;
                }
                if (ptLeft.X < left)
                {
                    ptLeft.X = left;
                }

                //默认线段的右端要么碰上右边，要么碰上下边    
                //线段右端碰上了下边    
                tmpDeltaX = (plotArea.Bottom - ptStart.Y) / k;
                //下边界挡住直线
                if (tmpDeltaX <=
                    (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptStart.X + tmpDeltaX;
                }
                else //右边界挡住直线
                {
                    ptRight.Y = ptStart.Y + ((plotArea.Right - ptStart.X) * k);
                    ptRight.X = plotArea.Right;
                }
            }
            else
            {  //线段左端靠下的情况
                // Rising-line case, computed from ptStart in the same way as the second branch of
                // GetSeglineByTwoPoints.
                double deltaX = k * (ptStart.X - left);

                if (deltaX <= (plotArea.Bottom - ptStart.Y))   //左边界挡住线段
                {
                    ptLeft.X = left;
                    ptLeft.Y = ptStart.Y + deltaX;
                }
                else
                {
                    ptLeft.X = ptStart.X - (plotArea.Bottom - ptStart.Y) / k;
                    ptLeft.Y = plotArea.Bottom;
                }
                if (ptLeft.X < left)
                {
                    ptLeft.X = left;
                }

                if (ptLeft.Y > plotArea.Bottom)
                {
                    ptLeft.Y = plotArea.Bottom;
                }

                tmpDeltaX = (ptStart.Y - plotArea.Top) / k;
                //线段右端上边界挡住线段
                if (tmpDeltaX <=
                    (plotArea.Right - ptStart.X))
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptStart.X + tmpDeltaX;
                }
                else
                {
                    ptRight.Y = ptStart.Y - ((plotArea.Right - ptStart.X) * k);
                    ptRight.X = plotArea.Right;
                }
            }
        }

        #region 计算直线交点

        /// <summary>
        /// 计算两线相交的点
        /// </summary>
        /// <param name="p1">第一条线的点</param>
        /// <param name="p2">第一条线的点</param>
        /// <param name="p3">第二条线的点</param>
        /// <param name="p4">第二条线的点</param>
        /// <param name="interaction">交点</param>
        /// <returns>是否存在交点，true:相交，false:不相交</returns>
        /// <remarks>
        /// 按照两点式得到两条直线的方程 从方程可以及到一条直线的向量n=(p2.Y - p1.Y, p1.X - p2.X),
        /// 因为n.p1 = p2.Y*p1.X - p1.Y * p2.X,n.p2 = p2.Y*p1.X - p1.Y * p2.X n.p1 = n.p2
        /// 换句话说就是两条直线的法向量与从原点到直线的射线有相同的投影，那么这两条直线相交,列出方程组求解不再赘述
        /// </remarks>
        public static bool TryGetTwoLineInteractionPoint(Point p1, Point p2, Point p3, Point p4, out Point interaction)
        {
            //计算两条线的斜率
            double k1 = (p2.Y - p1.Y) / (p2.X - p1.X);
            // A vertical line gives an infinite slope here, positive or negative by the direction
            // it is drawn in. Two vertical lines are reported as non-intersecting.
            double k2 = (p4.Y - p3.Y) / (p4.X - p3.X);

            //斜率相等，必然不相交
            if (k1 == k2 || (p1.X == p2.X && p3.X == p4.X))
            {
                // Parallel or coincident lines give false with a default Point.
                interaction = new Point();
                return false;
            }

            double x = 0;
            double y = 0;

            // When one line is vertical, its X is the crossing X and the other line's intercept
            // form gives Y, which keeps the infinite slope out of the arithmetic.
            if (p1.X == p2.X)
            {
                //利用点斜式得到交点X轴坐标，P3斜率k2，交点p1
                double b2 = p3.Y - p3.X * k2;
                x = p1.X;
                y = x * k2 + b2;
            }
            else if (p3.X == p4.X)
            {
                //利用点斜式得到交点X轴坐标，P1斜率k1，交点p3
                double b1 = p1.Y - p1.X * k1;
                x = p3.X;
                y = x * k1 + b1;
            }
            else
            {
                double b1 = p1.Y - p1.X * k1;
                double b2 = p3.Y - p3.X * k2;
                // Solves k1·x + b1 = k2·x + b2. Example: p1 (0,0), p2 (2,2), p3 (0,2) and p4 (2,0)
                // give k1 = 1, b1 = 0, k2 = -1 and b2 = 2, so x = (0 - 2) / (-1 - 1) = 1 and y =
                // 1.
                x = (b1 - b2) / (k2 - k1);
                y = k1 * x + b1;
            }

            // This is where the infinite lines meet; it is not checked to lie between either pair
            // of points.
            interaction = new Point(x, y);
            return true;
        }
        #endregion


        #region 线段关系
        /// <summary>
        /// 计算点到直线的距离
        /// </summary>
        /// <param name="k"></param>
        /// <param name="point1">（k,point1,point2）是线段的表达式</param>
        /// <param name="point2"></param>
        /// <param name="point3">指针所在的点</param>
        /// <returns></returns>           
        public static double GetMinDistance(double k, Point point1, Point point2, Point point3)
        {
            // k comes from the caller and is not recomputed from point1 and point2. point2 only
            // serves to detect a vertical line, whose distance is the horizontal gap.
            double j;
            if (point1.X == point2.X)
            {
                j = Math.Abs(point3.X - point1.X);
            }
            else
            {
                double c = point1.Y - (k * point1.X);
                // Perpendicular distance from point3 to y = kx + c, with c the intercept through
                // point1. Example: k = 1, point1 (0,0) and point3 (0,2) give |0 - 2 + 0| / √2 ≈
                // 1.414.
                j = Math.Abs(k * point3.X - point3.Y + c) / Math.Sqrt(k * k + 1);
            }
            return j;
        }
        #endregion

        #region 圆形关系
        /// <summary>
        /// Treats p0 as a centre and the distance from p0 to p1 as the radius. Returns the point at
        /// that radius along the line from p0 through p2: on p2's side when p1 lies left of p0,
        /// otherwise on the opposite side. Example: p0 (0,0), p1 (-5,0) and p2 (3,4) give r = 5 and
        /// unit (0.6,0.8), so the result is (3,4); with p1 at (5,0) it is (-3,-4). If p2 equals p0,
        /// dist is 0 and the coordinates come out NaN.
        /// </summary>
        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            double dist = Math.Sqrt((p2.X - p0.X) * (p2.X - p0.X) + (p2.Y - p0.Y) * (p2.Y - p0.Y));
            double r = Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
            Point unit = new Point((p2.X - p0.X) / dist, (p2.Y - p0.Y) / dist);
            if (p1.X < p0.X)
            {
                return new Point()
                {
                    X = p0.X + (unit.X * r),
                    Y = p0.Y + (unit.Y * r),
                };
            }
            return new Point()
            {
                X = p0.X - (unit.X * r),
                Y = p0.Y - (unit.Y * r),
            };
        }
        #endregion

        /// <summary>
        /// 判断一条线段是否与PlotArea有交集，三个参数均独立
        /// </summary>
        /// <param name="plotArea"></param>
        /// <param name="ptLeft">线段的靠左点</param>
        /// <param name="ptRight">线段的靠右点</param>
        /// <returns></returns>
        public static bool IsLineCrossPlotArea(Rect plotArea, Point ptLeft, Point ptRight)
        {
            if (ptLeft.X < ptRight.X) //未重新赋值，应保存单条线段原始两个端点的初始状态
            {
                // Only the X extent is compared and Y is ignored. A segment that merely touches an
                // edge, such as one ending exactly at Left, counts as outside. Example: with Left
                // 0 and Right 100, a segment spanning X 120..150 gives false.
                if (ptRight.X <= plotArea.Left || ptLeft.X >= plotArea.Right)
                {
                    return false;
                }
            }
            else
            {
                // With the points passed in reverse X order, the same test runs with the two
                // points' roles swapped.
                if (ptLeft.X <= plotArea.Left || ptRight.X >= plotArea.Right)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断一个矩形是否与PlotArea有交集
        /// </summary>
        /// <param name="plotArea"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static bool IsRectCrossPlotArea(Rect plotArea, Rect rect)
        {
            // Rect.IntersectsWith also counts rectangles that only share an edge as intersecting.
            return plotArea.IntersectsWith(rect);
        }

        /// <summary>
        /// 获取就近价位接口，根据价格和价格跳；
        /// 如果是买（bool isBuy == true ）则获取大于该价格且距离最近的价格，
        /// 反之就为卖（bool isBuy == false ）则获取小于该价格且距离最近的价格
        /// </summary>
        /// <param name="price"></param>
        /// <param name="priceStep"></param>
        /// <param name="isBuy"></param>
        /// <returns></returns>
        public static decimal GetNearestPrice(double price, double priceStep, bool isBuy)
        {
            // The on-step test is done in decimal so that values such as 10.35 and 0.05 divide
            // exactly, which double arithmetic cannot promise.
            decimal decimalPrice = price.ToDecimal();
            decimal decimalPriceStep = priceStep.ToDecimal();

            //最小跳点差为0 返回价格
            if (decimalPriceStep == 0)
            {
                return decimalPrice;
            }
            //恰好在某一个价档上 返回价格

            if (decimalPrice % decimalPriceStep == 0)
            {
                return decimalPrice;
            }

            // The step count comes from the double division, truncated toward zero. Example: price
            // 10.37 and step 0.05 leave a decimal remainder of 0.02, so count = 207 and newPrice =
            // 10.35; a sell returns 10.35 and a buy returns 10.40.
            int count = (int)(price / priceStep);

            decimal newPrice = decimalPriceStep * count;

            if (isBuy == false)
            {
                return newPrice;
            }
            else
            {
                return newPrice + decimalPriceStep;
            }
        }

        /// <summary>
        /// Maps a security's market to a category code: 1 for mainland or Hong Kong futures and
        /// foreign exchange, 2 for options, 3 for Shanghai/Shenzhen A shares or B shares, and 4 for
        /// anything else. The tests run in that order, so a market that matches an earlier test
        /// never reaches a later one.
        /// </summary>
        public static int GetMarketType(Security security)
        {

            var marketType = 4;
            if (security.Market.IsHomeFutures() || security.Market.IsHongKongFutures() || security.Market.IsForeignExchange())
            {
                //内地期货市场，香港期货市场，及其外围市场
                marketType = 1;
            }
            else if (security.Market.IsOption())
            {
                //期权市场
                marketType = 2;
            }
            else if (security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOfStockB())
            {
                //市场A股市场及其外围市场
                marketType = 3;
            }

            return marketType;
        }

        /// <summary>
        ///云同步时，http公共请求方法
        /// </summary>
        /// <param name="method">请求方法(get,post,put,delete)</param>
        /// <param name="url">请求接口</param>
        /// <param name="contentType">请求数据类型</param>
        /// <param name="data">请求参数</param>
        /// <returns></returns>
        public static async Task<string> DrawlineHttpCommonRequestAsync(HttpMethod method, string url, string contentType, string data)
        {
            try
            {
                // Built on the first call, or again if it has been emptied; it is then sent with
                // every request as the source entry.
                if (_source == null || _source.Count == 0)
                {
                    var version = _windowVersion;

                    //当窗口版本没有赋值的时候，从Application全局获取
                    if (String.IsNullOrEmpty(_windowVersion))
                    {
                        version = ApplicationHelper.GetExeVersion();
                    }
                    _source = new Dictionary<string, string>();
                    _source.Add("source", _productName + "_" + version);
                }

                // The cookie is fetched before the URL check, so an empty URL still waits for that
                // fetch before returning an empty string.
                var cookie = await CookieManager.ForceGetCookie();


                if (string.IsNullOrEmpty(url))
                {
                    return string.Empty;
                }


                string returnContent = string.Empty;
                // Only GET, POST, PUT and DELETE are sent; any other method makes no request and
                // yields an empty string. GET does not send data.
                if (method == HttpMethod.Get)
                {
                    returnContent = await HttpHelper.HttpGetStringAsync(url, contentType, 4000, null, cookie, _source);
                }
                else if (method == HttpMethod.Post)
                {
                    returnContent = await HttpHelper.HttpPostStringAsync(url, data, contentType, 4000, null, cookie, _source);
                }
                else if (method == HttpMethod.Put)
                {
                    returnContent = await HttpHelper.HttpPutStringAsync(url, data, contentType, 4000, null, cookie, _source);
                }
                else if (method == HttpMethod.Delete)
                {
                    returnContent = await HttpHelper.HttpDeleteStringAsync(url, data, contentType, 4000, null, cookie, _source);
                }

                // A null or empty reply from HttpHelper becomes an empty string, so a completed
                // call never returns null.
                if (!string.IsNullOrEmpty(returnContent))
                {
                    return returnContent;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch
            {
                // Rethrows unchanged, so request failures reach the caller;
                // GetResponseDrawlineData does not catch them either.
                throw;
            }
        }

        /// <summary>
        ///  返回结果转化为Json类，判断code是否是0，返回data的JsonNode类型的数据
        /// </summary>
        /// <param name="respones">返回的结果字符串</param>
        /// <returns>返回data里面的数据</returns>
        public static JsonNode GetResponseJsonData(string respones, string successMSG, string errorCodeMSG)
        {
            if (!string.IsNullOrEmpty(respones))
            {
                // JsonNode.Parse throws on text that is not valid JSON, and that exception is not
                // caught here.
                var responesJN = JsonNode.Parse(respones);
                var codeJN = responesJN["status_code"];
                // A missing status_code or any non-zero value logs errorCodeMSG with the code and
                // returns null. Only 0 yields the data node, which is itself null when the reply
                // has no data field.
                if (codeJN != null && (int)codeJN == 0)
                {
                    //状态正常返回data里面字段
                    LogHelper.Quote.LogWhenInnerUser(successMSG);
                    return responesJN["data"];
                }
                else
                {
                    LogHelper.Quote.LogError($"{errorCodeMSG}，code={codeJN}");
                    return null;
                }
            }
            // Null or empty input returns null without logging anything.
            return null;
        }

        /// <summary>
        /// Uploads drawing-line JSON, using POST for OperationType.New and PUT for Modify, and
        /// returns the line_id-to-version pairs from the reply. Any other operation type sends
        /// nothing and yields an empty dictionary, as does a reply whose status is not 0.
        /// </summary>
        public static async Task<Dictionary<long, string>> GetResponseDrawlineData(string data, OperationType type)
        {
            JsonNode responesUpdataSuccess = null;
            switch (type)
            {
                case OperationType.New:
                    {
                        LogHelper.Quote.LogWhenInnerUser($"Upload new drawline, data=" + data);
                        responesUpdataSuccess = GetResponseJsonData(await DrawlineHttpCommonRequestAsync(HttpMethod.Post, HttpManager.GetReplaceUrl(UrlType.NewDrawlineBySubmitInfo), "application/json", data), "Upload New Lines Successed!", "Upload New Lines to cloud error");
                    }
                    break;
                case OperationType.Modify:
                    {
                        LogHelper.Quote.LogWhenInnerUser($"Upload modified drawline data =" + data + "!");
                        responesUpdataSuccess = GetResponseJsonData(await DrawlineHttpCommonRequestAsync(HttpMethod.Put, HttpManager.GetReplaceUrl(UrlType.ModifyDrawlineBySubmitInfo), "application/json", data), "Upload modified drawline Successed!", "update cloud drawline error");
                    }
                    break;
            }
            //状态未返回错误代码，可以解析data的数据
            if (responesUpdataSuccess != null)
            {
                // data must be a JSON array, or AsArray throws. Entries missing line_id or version
                // are skipped, and a repeated line_id makes Dictionary.Add throw.
                var jsonNode = responesUpdataSuccess.AsArray();
                var dictionary = new Dictionary<long, string>();
                foreach (var dataJN in jsonNode)
                {
                    var lineIdJN = dataJN["line_id"];
                    var versionJN = dataJN["version"];
                    if (lineIdJN != null && versionJN != null)
                    {
                        dictionary.Add((long)lineIdJN, versionJN.ToString());
                    }
                }
                return dictionary;
            }
            else
            {
                //状态代码返回错误，返回一个空字典
                return new Dictionary<long, string>();
            }
        }
        /// <summary>
        /// 下载图片资源
        /// </summary>
        /// <param name="url">url链接+文件名字后缀名字</param>
        /// <param name="fileFullName"></param>
        public static async Task<bool> DownloadImageAsync(string url, string fileFullName)
        {
            try
            {
                byte[] bytes = await HttpHelper.HttpByteArrayAsync(
                    url, 4000);

                // A null byte array is the one failure reported without an exception. Any
                // exception, including a missing target folder, ends in the catch and returns
                // false.
                if (bytes == null)
                {

                    LogHelper.Quote.LogError($"Plan Image:{url} Download failed");
                    return false;
                }

                // FileMode.Create replaces any existing file of that name.
                using (FileStream fsWriter = new FileStream(fileFullName, FileMode.Create))
                {
                    fsWriter.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "GeometryGroup.Drawline.DownloadFile", "");
                return false;
            }
        }
        public static BitmapImage GetBitmapImageFromFile(string path)
        {

            try
            {
                // There are three outcomes: a loaded, frozen image; an empty, uninitialised
                // BitmapImage when the file does not exist; or null when loading throws.
                BitmapImage bitmap = new BitmapImage();
                //如果文件不存在则返回空张空白的图片
                if (File.Exists(path))
                {
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bitmap.BeginInit();
                        bitmap.StreamSource = file;
                        // OnLoad reads the whole image during EndInit, so the file can close when
                        // the using block ends. Freeze then lets the image be used from other
                        // threads.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();
                    }
                }
                return bitmap;

            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "Get BitmapImage from file error", "");
                return null;
            }
        }

        public static FormattedText GetFormattedText(string text, Brush brush, double size)
        {
            // Uses the current culture, left-to-right flow and the shared tf typeface; size is the
            // em size in device-independent units.
            var formattedText = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tf, size, brush);

            return formattedText;
        }

        /// <summary>
        /// 获取优化后的自由线路径 
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Point[] FixStraightLinePoints(Point p1, Point p2, double width)
        {
            // The vertical and horizontal tests use the original coordinates, before truncation;
            // when both hold, because the points are equal, the vertical branch runs.
            bool isVertLine = (p1.X == p2.X);
            bool isHoriLine = (p1.Y == p2.Y);
            // Any width with a remainder modulo 2 counts as odd, so 1.5 is treated like 1.
            bool isOddWidth = ((width % 2) != 0);

            // Diagonal lines are returned untouched; snapping applies only to axis-aligned ones.
            if (!isVertLine && !isHoriLine)
            {
                return new Point[] { p1, p2 };
            }
            // Every coordinate is first truncated toward zero. Example: a vertical line from
            // (10.7,3.2) to (10.7,50.9) with width 1 becomes (10,3) to (10,50), then X becomes
            // 10.5 on both points; with width 2, X stays at 10.
            p1.X = fix_position_value(p1.X);
            p1.Y = fix_position_value(p1.Y);
            p2.X = fix_position_value(p2.X);
            p2.Y = fix_position_value(p2.Y);

            if (isVertLine)
            {
                if (isOddWidth)
                {
                    p1.X = fix_delta_value(p1.X);
                    p2.X = fix_delta_value(p2.X);
                }
            }
            else if (isHoriLine)
            {
                if (isOddWidth)
                {
                    p1.Y = fix_delta_value(p1.Y);
                    p2.Y = fix_delta_value(p2.Y);
                }
            }
            return new Point[] { p1, p2 };
        }

        public static double fix_position_value(double native)
        {
            // The int cast truncates toward zero, so -2.7 becomes -2, not -3.
            return (int)native;
        }

        public static double fix_delta_value(double native)
        {
            // Truncates, then adds corrector, so 10.9 gives 10.5.
            return (int)native + corrector;
        }
        /// <summary>
        /// 判断字符串是否全部由数字组成
        /// </summary>
        /// <param name="str">要被判断的字符串</param>
        /// <returns>如果是数字返回true</returns>
        public static bool isNumberic(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            foreach (char c in str)
            {
                // char.IsDigit accepts any Unicode decimal digit, not just 0-9. Signs, spaces and
                // decimal points make the result false.
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取线段的类型
        /// </summary>
        /// <param name="drawLineType">线段类型0:实线,1.虚线,2.点状线</param>
        /// <returns>线段样式</returns>
        public static DashStyle GetDashStyle(int drawLineType)
        {
            // 实线
            if (drawLineType.Equals(0))
            {
                // A solid line is expressed as null, and any value other than 1 or 2 falls through
                // to the same null.
                return null;
            }

            // 虚线
            if (drawLineType.Equals(1))
            {
                // WPF scales dash lengths by the pen thickness. A one-element array makes the dash
                // and the gap both 3 thicknesses long, with the pattern starting 1 thickness in.
                return new DashStyle(new double[] { 3 }, 1);
            }

            //// 点状线
            if (drawLineType.Equals(2))
            {
                // Dash and gap of 1.5 thicknesses each, with an offset of 1.5.
                return new DashStyle(new double[] { 1.5 }, 1.5);
            }

            return null;
        }

        /// <summary>
        /// 用于标记的时间转换
        /// </summary>
        /// <param name="timestamp">毫秒为单位，时间戳格式</param>
        /// <param name="fomart">日期格式</param>
        /// <returns>返回格式化后的时间字符串</returns>
        public static String ConvertToDateTime(long timestamp, string fomart)
        {
            // The timestamp counts milliseconds from the Unix epoch in UTC. It is shifted to the
            // machine's local zone, looked up again by its Id, then formatted with fomart in the
            // current culture. Example: 3,600,000 is one hour after the epoch and is shown at that
            // hour plus the local UTC offset.
            string locationZoneId = TimeZoneInfo.Local.Id;

            //将格林尼治时间转成本地时间
            DateTime utcTime = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp), TimeZoneInfo.FindSystemTimeZoneById(locationZoneId));
            //应用层设值通过毫秒的方式设置时间戳

            return utcTime.ToString(fomart);
        }

        /// <summary>
        /// 获取当前线段拥有者window控件
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static Window GetOwnerWindow(DependencyObject control)
        {
            // The walk starts at the parent, so a Window passed in is not returned for itself.
            // control must be a Visual or Visual3D for VisualTreeHelper.GetParent to accept it.
            var tmpControl = VisualTreeHelper.GetParent(control);
            // Returns null if the control has no Window ancestor, because GetParent eventually
            // returns null and the walk stops there.
            while (tmpControl != null && !(tmpControl is Window))
            {
                tmpControl = VisualTreeHelper.GetParent(tmpControl);
            }
            return tmpControl as Window;
        }

        /// <summary>
        /// 截图功能
        /// </summary>
        /// <param name="folderPath">文件夹</param>
        /// <param name="fileName">截图文件名称</param>
        /// <param name="chartGrid">以此控件进行截图</param>
        public static BitmapImage ScreenShot(string folderPath, string fileName, Grid chartGrid)
        {
            var image = new BitmapImage();

            try
            {

                // Captures at 96 DPI, with the grid's actual size truncated to whole pixels.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)chartGrid.ActualWidth, (int)chartGrid.ActualHeight, 96, 96, PixelFormats.Default);
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {  //底色
                    // The theme's F1 brush is painted first as a background, then a VisualBrush of
                    // the grid on top, so transparent parts of the grid show that colour in the
                    // PNG.
                    dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], null, new Rect(new Point(0, 0), new System.Windows.Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                    VisualBrush vb = new VisualBrush(chartGrid);
                    dc.DrawRectangle(vb, null, new Rect(new Point(0, 0), new System.Windows.Size(chartGrid.ActualWidth, chartGrid.ActualHeight)));
                }
                rtb.Render(dv);
                var png = new PngBitmapEncoder();

                png.Frames.Add(BitmapFrame.Create(rtb));
                using (MemoryStream ms = new MemoryStream())
                {
                    png.Save(ms);
                    image.BeginInit();
                    image.StreamSource = ms;
                    // OnLoad copies the PNG out of the MemoryStream during EndInit, so the stream
                    // can be disposed right after. The frozen image is what the method returns.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                }
                //重新使用编码器进行存储
                png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(rtb));
                var fullName = System.IO.Path.Combine(folderPath, fileName);

                if (System.IO.File.Exists(fullName))
                {
                    // The existing file is truncated before the new PNG is written.
                    using (var fsWriter = new FileStream(fullName, FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.None))
                    {
                        png.Save(fsWriter);
                    }
                }
                else
                {
                    // The folder is created only on this path; when the file already exists, its
                    // folder exists too.
                    if (!System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.Directory.CreateDirectory(folderPath);
                    }

                    using (var fsWriter = new FileStream(fullName, FileMode.Create))
                    {
                        png.Save(fsWriter);
                    }
                }

                return image;
            }
            catch
            {
                // Any failure returns image as it stands: uninitialised if the error came before
                // EndInit, or already loaded if only the file write failed.
                return image;
            }
        }
        public static void GetPriceRange(Weldalio.DataVisualization.Component.DrawLineTool.DrawLineChartFunction func, out double highPrice, out double lowPrice)
        {
            // Sub-chart prices come from converting mouse Y 0 and the plot area's Bottom back to
            // values. Candle charts use the stored max and min prices, and other charts convert
            // Y-axis ratios 1 and 0.
            if (func.IsDeputyChart)
            {
                highPrice = func.DataProvider.IndicatorCollection.GetYValueByMouseY(0);

                lowPrice = func.DataProvider.IndicatorCollection.GetYValueByMouseY(func.PlotAreaData().GetPlotArea().Bottom);

            }
            else if (func.IsCandle())
            {
                highPrice = func.DataProvider.CandleDataCollection.maxPrice;
                lowPrice = func.DataProvider.CandleDataCollection.minPrice;
            }
            else
            {
                highPrice = ((IBaseOuterDataProvider)func.DataProvider.TrendDataCollection).GetYAxis().ConvertRatioToPrice(1);
                lowPrice = ((IBaseOuterDataProvider)func.DataProvider.TrendDataCollection).GetYAxis().ConvertRatioToPrice(0);
            }

            // Makes sure highPrice is not below lowPrice before the range is widened.
            if (highPrice < lowPrice)
            {
                var temp = highPrice;
                highPrice = lowPrice;
                lowPrice = temp;
            }

            // highPrice grows by 100 spans, and lowPrice becomes minus 10 spans, no longer
            // depending on its own value. Example: high 110 and low 100 give span 10, so highPrice
            // becomes 1110 and lowPrice -100.
            var span = highPrice - lowPrice;
            highPrice = highPrice + 1 * span * 100;
            lowPrice = 0 - 1 * span * 10;
        }
    }
}
