/*
 * Collects static helpers for the draw-line tool and the JSON shapes its cloud calls exchange.
 * Geometry helpers clip a line to the plot rectangle, intersect lines, measure point-to-line
 * distance and project a point onto a circle, and a price helper snaps prices to a tick grid in
 * decimal. Uploads run GetResponseDrawlineData, which sends through DrawlineHttpCommonRequestAsync
 * and unwraps the reply with GetResponseJsonData into a line-ID-to-version map. The request helper
 * builds a static source parameter once, and GetExeVersion caches the executable's version, so
 * every call shares both.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DataVisualization.Interface;
using Weldalio.Measurablity;
using Math = System.Math;
using Weldalio.Business;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    #region drawline tools
    /// <summary>
    /// The class holds no state except the cached _source dictionary and _version string, which are
    /// filled on first use and then reused by every request.
    /// </summary>
    public static class DrawlineUtil
    {
        /// <summary>
        /// Read from the theme on each call: any theme but the light one counts as dark.
        /// </summary>
        public static bool IsDarkThemeColor => !Weldalio.UI.ResourcesManager.Current.ThemeName.Equals("ThemeLight");

        public static System.Windows.Media.FormattedText GetFormattedText(string text, System.Windows.Media.Brush brush, double size) => Weldalio.DrawLineLib.HelperFunctions.GetFormattedText(text, brush, size);

        /// <summary>
        /// 0 solid (null), 1 dense dashes, 2 sparse dashes, as the chart settings draw them.
        /// </summary>
        public static System.Windows.Media.DashStyle GetDashStyle(int drawLineType) => Weldalio.Sdk.ChartConfigManager.GetDashStyle(drawLineType);

        /// <summary>
        /// 通过直线两组端点，求出与坐标系矩形区域交点的坐标，排除重合的点
        /// </summary>
        public static List<Point> GetLineRectangleIntersections(Point A, Point B, Rect rect, double epsilon = 0.0001)
        {
            // Collects the points where the infinite line through A and B meets the rectangle's
            // edges, and the tolerant comparer merges hits that land on a corner twice. Example
            // with rect (0,0)-(100,100), A (0,0) and B (10,10): m is 1 and c is 0, the left and
            // top tests both give (0,0), and the right and bottom tests both give (100,100), so
            // two points come back. A line that misses the rectangle returns an empty list.
            HashSet<Point> intersections = new HashSet<Point>(new PointEqualityComparer(epsilon));

            // 计算直线的方向向量和偏移量
            double m = Math.Abs(B.X - A.X) > epsilon ? (B.Y - A.Y) / (B.X - A.X) : double.NaN; // 斜率
            // When m is NaN, c is NaN too, but the branch for that case never reads c.
            double c = A.Y - m * A.X; // y轴截距

            // 矩形边界
            double left = rect.Left;
            double right = rect.Right;
            double top = rect.Top;
            double bottom = rect.Bottom;

            // 计算交点
            if (double.IsNaN(m))
            {
                // 垂直线
                if (Math.Abs(B.X - A.X) < epsilon && Math.Abs(B.Y - A.Y) < epsilon)
                {
                    // This is reached only when A and B coincide within epsilon. With no direction
                    // to follow, a horizontal line through A.Y is assumed, which gives the left
                    // and right edge points if that Y lies inside the rectangle.
                    double y = A.Y; // 水平线与矩形区域左边框和右边框相交的点
                    if (y >= top && y <= bottom)
                    {
                        intersections.Add(new Point(left, y));
                        intersections.Add(new Point(right, y));
                    }
                }
                else
                {
                    // A true vertical line keeps X at A.X and meets the top and bottom edges when
                    // that X lies between left and right.
                    double x = A.X; // 垂直线与矩形区域上边框和下边框相交的点
                    if (x >= left && x <= right)
                    {
                        intersections.Add(new Point(x, top));
                        intersections.Add(new Point(x, bottom));
                    }
                }
            }
            else
            {
                // 计算与矩形各边的交点
                double yLeft = m * left + c;
                // Each test accepts a hit only within the edge's span, both ends included, so a
                // line through a corner is found on two edges and the comparer keeps one of them.
                if (yLeft >= top && yLeft <= bottom)
                {
                    intersections.Add(new Point(left, yLeft)); // 直线与矩形区域左边框相交的点
                }

                double yRight = m * right + c;
                if (yRight >= top && yRight <= bottom)
                {
                    intersections.Add(new Point(right, yRight)); // 直线与矩形区域右边框相交的点
                }

                // For a horizontal line m is 0, so this divides by zero and gives an infinite or
                // NaN value. Both comparisons then fail, and only the left and right hits remain.
                double xTop = (top - c) / m;
                if (xTop >= left && xTop <= right)
                {
                    intersections.Add(new Point(xTop, top)); // 直线与矩形区域上边框相交的点
                }

                double xBottom = (bottom - c) / m;
                if (xBottom >= left && xBottom <= right)
                {
                    intersections.Add(new Point(xBottom, bottom)); // 直线与矩形区域下边框相交的点
                }
            }

            // HashSet enumeration order is not defined, so callers must not rely on the order of
            // the returned points.
            return new List<Point>(intersections);
        }

        /// <summary>
        /// 根据两个端点计算绘图区内的直线
        /// </summary>
        public static void GetSeglineByTwoPoints(Rect plotArea, Point ptStart, Point ptEnd, ref Point ptLeft,
            ref Point ptRight)
        {
            // Only the first two intersections are used. With exactly one, where the line only
            // touches the rectangle, both ends get that point. With none, both ends fall back to
            // ptStart, which gives a zero-length segment.
            var ptListCross = GetLineRectangleIntersections(ptStart, ptEnd, plotArea);

            if (ptListCross.Count == 1)
            {
                ptLeft = ptListCross[0];
                ptRight = ptListCross[0];
            }
            else if (ptListCross.Count >= 2)
            {
                // The intersections arrive in no set order, so they are sorted by X here to keep
                // ptLeft the leftmost end.
                if (ptListCross[0].X <= ptListCross[1].X)
                {
                    ptLeft = ptListCross[0];
                    ptRight = ptListCross[1];
                }
                else
                {
                    ptLeft = ptListCross[1];
                    ptRight = ptListCross[0];
                }
            }
            else
            {
                ptLeft = ptStart;
                ptRight = ptStart;
            }
        }

        /// <summary>
        /// 根据一个端点和斜率计算绘图区内的直线
        /// </summary>
        /// <param name="plotArea">绘图区</param>
        /// <param name="k">斜率</param>
        /// <param name="ptStart">端点</param>
        /// <param name="ptLeft">左端点</param>
        /// <param name="ptRight">右端点</param>
        public static void GetSeglineByOnePointAndK(Rect plotArea, double k, Point ptStart, ref Point ptLeft,
            ref Point ptRight)
        {
            // The incoming ptLeft and ptRight only set the direction. They are swapped into X
            // order, their Y relation picks the branch, and then both are overwritten with the
            // clipped ends of the line through ptStart.
            if (ptLeft.X > ptRight.X)
            {
                var ptTemp = ptLeft;
                ptLeft = ptRight;
                ptRight = ptTemp;
            }

            var left = plotArea.Left;
            // Equal Ys mean a horizontal line, which spans the full plot width at ptStart.Y and
            // ignores k.
            if (ptLeft.Y == ptRight.Y) //水平线
            {
                ptLeft.X = left;
                ptRight.X = ptLeft.X + plotArea.Width;
                ptLeft.Y = ptStart.Y;
                ptRight.Y = ptStart.Y;
                return;
            }

            // Both branches change Y by k for each unit of X: here Y grows to the right, and in
            // the other branch it shrinks, so k is read as a magnitude. Example with plotArea
            // (0,0)-(100,100), k 1 and ptStart (50,50): lcWidth is 50, which fits the 50 above
            // ptStart, so ptLeft is (0,0); plWidth is 50, which fits the 50 to the right, so
            // ptRight is (100,100).
            if (ptLeft.Y < ptRight.Y) //向上延伸
            {
                //求起始点水平延长直线到plotArea的交点
                var lcWidth = k * (ptStart.X - left);
                // lcWidth is the Y change from ptStart back to the left edge. If it stays within
                // the room above ptStart, the end sits on the left edge; otherwise the line
                // reaches the top edge first, and X is solved there.
                if (lcWidth <= ptStart.Y - plotArea.Top)
                {
                    ptLeft.X = left;
                    ptLeft.Y = ptStart.Y - lcWidth;
                }
                else
                {
                    ptLeft.X = ptStart.X - (ptStart.Y - plotArea.Top) / k;
                    ptLeft.Y = plotArea.Top;
                }

                if (ptLeft.X < left)
                {
                    ptLeft.X = left;
                }

                //求起始点水平延长直线到plotArea的交点
                var plWidth = (plotArea.Bottom - ptStart.Y) / k;
                // plWidth is the X distance from ptStart to the bottom edge. If that lands before
                // the right edge, the end is on the bottom edge; otherwise it is on the right edge
                // at the matching Y.
                if (plWidth <= plotArea.Right - ptStart.X)
                {
                    ptRight.Y = plotArea.Bottom;
                    ptRight.X = ptStart.X + plWidth;
                }
                else
                {
                    ptRight.Y = ptStart.Y + (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
            else //向下延伸
            {
                //求起始点水平延长直线到plotArea的交点
                var lcWidth = k * (ptStart.X - left);
                // This branch mirrors the one above: going left, Y grows toward the bottom edge,
                // and going right, Y shrinks toward the top edge.
                if (lcWidth <= plotArea.Bottom - ptStart.Y)
                {
                    ptLeft.X = left;
                    ptLeft.Y = ptStart.Y + lcWidth;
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

                // Unlike the other branch, this one also clamps the left end's Y to the bottom
                // edge.
                if (ptLeft.Y > plotArea.Bottom)
                {
                    ptLeft.Y = plotArea.Bottom;
                }

                //求起始点水平延长直线到plotArea的交点
                var plWidth = (ptStart.Y - plotArea.Top) / k;
                if (plWidth <= plotArea.Right - ptStart.X)
                {
                    ptRight.Y = plotArea.Top;
                    ptRight.X = ptStart.X + plWidth;
                }
                else
                {
                    ptRight.Y = ptStart.Y - (plotArea.Right - ptStart.X) * k;
                    ptRight.X = plotArea.Right;
                }
            }
        }

        /// <summary>
        /// 计算两条直线的焦点
        /// </summary>
        public static bool GetTwoLineInteractionPoint(Point p1, Point p2, Point p3, Point p4, out Point interaction)
        {
            // The slope of a vertical line comes out infinite, or NaN when both of its points
            // coincide, and the branches below handle a vertical line without using its slope.
            double k1 = (p2.Y - p1.Y) / (p2.X - p1.X);
            double k2 = (p4.Y - p3.Y) / (p4.X - p3.X);

            // Equal slopes are taken as parallel and give no point, and so are two vertical lines,
            // whose slopes are +infinity or -infinity by the direction each is drawn in.
            if (k1 == k2 || (p1.X == p2.X && p3.X == p4.X))
            {
                interaction = new Point();
                return false;
            }

            double ix = 0;
            double iy = 0;
            //垂直直线
            if (p1.X == p2.X)
            {
                // When the first line is vertical, X is fixed at p1.X and Y comes from the second
                // line's equation. Example: p1 (1,0), p2 (1,5), p3 (0,0) and p4 (2,2) give k2 1
                // and b2 0, so the point is (1,1).
                var b2 = p3.Y - p3.X * k2;
                ix = p1.X;
                iy = ix * k2 + b2;
            }
            else if (p3.X == p4.X)
            {
                var b1 = p1.Y - p1.X * k1;
                ix = p3.X;
                iy = ix * k1 + b1;
            }
            else
            {
                // With both lines slanted, setting k1·x + b1 equal to k2·x + b2 gives x = (b1 -
                // b2) / (k2 - k1), and the parallel check above keeps k2 - k1 from being zero.
                double b1 = p1.Y - p1.X * k1;
                double b2 = p3.Y - p3.X * k2;
                ix = (b1 - b2) / (k2 - k1);
                iy = k1 * ix + b1;
            }

            // The point lies on both infinite lines and may fall outside either segment.
            interaction = new Point(ix, iy);
            return true;
        }

        /// <summary>
        /// 计算直线外一点到该直线的距离（点在直线上）
        /// </summary>
        /// <param name="k">直线斜率</param>
        /// <param name="point1">求交点坐标 起点</param>
        /// <param name="point2">求交点坐标 终点</param>
        /// <param name="point3">距离线外的点</param>
        /// <returns></returns>
        public static double GetMinDistance(double k, Point point1, Point point2, Point point3)
        {
            // k is used as given rather than derived from point1 and point2, and point2 is read
            // only to detect a vertical line.
            double distance;

            if (point1.X == point2.X)
            {
                distance = Math.Abs(point3.X - point1.X);
            }
            else
            {
                //y=kx+b =>kx-y+b=0
                var b = point1.Y - k * point1.X;
                // This is the point-to-line distance for kx - y + b = 0. Example: k 1, point1
                // (0,0) and point3 (1,0) give b 0 and |1 - 0| / √2 ≈ 0.707.
                distance = Math.Abs(k * point3.X - point3.Y + b) / Math.Sqrt(k * k + 1);
            }

            return distance;
        }

        /// <summary>
        /// Returns the point at distance |p0p1| from p0 along the line through p0 and p2, away from
        /// p2 when p1.X ≥ p0.X and toward p2 otherwise. Example: p0 (0,0), p1 (3,4) and p2 (10,0)
        /// give radius 5 and unit direction (1,0), and since 3 ≥ 0 the result is (-5,0).
        /// </summary>
        public static Point GetCircleLineCrossPoint(Point p0, Point p1, Point p2)
        {
            var l1 = Math.Sqrt((p2.X - p0.X) * (p2.X - p0.X) + (p2.Y - p0.Y) * (p2.Y - p0.Y));
            var l2 = Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));

            var px = new Point((p2.X - p0.X) / l1, (p2.Y - p0.Y) / l1);
            return p1.X >= p0.X
                ? new Point { X = p0.X - px.X * l2, Y = p0.Y - px.Y * l2 }
                : new Point { X = p0.X + px.X * l2, Y = p0.Y + px.Y * l2 };
        }


        /// <summary>
        /// Snaps price to a multiple of priceStep. A zero step or an exact multiple returns the
        /// price unchanged; otherwise the step count is truncated, and a buy adds one step.
        /// Example: price 10.23 with step 0.05 leaves remainder 0.03 and divNum 204, so a sell
        /// returns 10.20 and a buy returns 10.25.
        /// </summary>
        public static decimal GetNearestPrice(double price, double priceStep, bool isBuy)
        {
            decimal fixPirce = price.ToDecimal();
            decimal fixPirceStep = priceStep.ToDecimal();
            if (fixPirceStep == decimal.Zero)
            {
                return fixPirce;
            }

            // The remainder is taken in decimal because binary doubles cannot hold most decimal
            // ticks exactly, so a double remainder could miss an exact multiple.
            var mod = fixPirce % fixPirceStep;
            if (mod == decimal.Zero)
            {
                return fixPirce;
            }
            else
            {
                // The step count is computed in double and cast to int, which truncates toward
                // zero.
                var divNum = (int)(price / priceStep);
                var nearPrice = fixPirceStep * divNum;
                if (isBuy)
                {
                    return nearPrice + fixPirceStep; //买折向里恒等于现价+迭单位
                }

                return nearPrice;
            }
        }

        /// <summary>
        /// Round-trips through text, formatting and parsing with the current culture, and
        /// AllowExponent accepts forms such as 1E-05. If parsing fails, as for NaN, infinity or
        /// values beyond the decimal range, TryParse leaves 0.
        /// </summary>
        public static decimal ToDecimal(this double dValue)
        {
            decimal decimalValue;
            decimal.TryParse(dValue.ToString(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out decimalValue);
            return decimalValue;
        }

        public static async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string url, string contentType, string data, string parameters)
        {
            try
            {
                // With no HTTP helper registered, nothing is sent and the method returns an empty
                // string.
                if (DrawlineManager.GetInstance().DrawLineHttpHelper is not null)
                {
                    //接口附带source参数
                    if (_source is null || _source.Count == 0)
                    {
                        // Builds the source parameter once. The version comes from the manager or,
                        // failing that, from the executable's file version, which is then stored
                        // back on the manager; later version changes do not reach the cached
                        // dictionary.
                        string version = DrawlineManager.GetInstance().Version;
                        if (string.IsNullOrEmpty(version))
                        {
                            version = GetExeVersion();
                            DrawlineManager.GetInstance().Version = version;
                        }

                        _source = new Dictionary<string, string>
                        {
                            { "source", $"{DrawlineManager.GetInstance().ProductName}_{version}" }
                        };
                    }

                    string response = string.Empty;
                    // ConfigureAwait(false) lets the continuation run off the caller's
                    // synchronization context, so code after this await must not touch UI objects.
                    response = await DrawlineManager.GetInstance().DrawLineHttpHelper.DrawlineHttpCommonRequestAsync(method, url, contentType, 4000, data!, _source, parameters).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(response))
                    {
                        return response;
                    }
                }
                // An empty response, a missing helper and a caught exception all yield an empty
                // string, so callers cannot tell them apart by the return value.
                return string.Empty;
            }
            catch (Exception e)
            {
                // Failures are reported to the performance monitor together with the URL and then
                // swallowed.
                ToolSet.Current.PerformanceMonitor.OnBusinessException("DrawlineUtil", nameof(DrawlineHttpCommonRequestAsync), $"DrawlineHttpCommonRequestAsync {url}", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// This dictionary is static and shared by all requests, and it stays null until the first
        /// request made while a helper is present.
        /// </summary>
        private static Dictionary<string, string>? _source;

        private static string _version = string.Empty;
        /// <summary>
        /// Caches the entry assembly's file version. While the cache stays empty, because there is
        /// no entry assembly or no file version, each call tries again.
        /// </summary>
        private static string GetExeVersion()
        {
            if (_version.Length == 0)
            {
                var path = System.Reflection.Assembly.GetEntryAssembly()?.Location;
                if (path != null)
                {
                    _version = FileVersionInfo.GetVersionInfo(path).FileVersion??_version;
                }
            }
            return _version;
        }

        /// <summary>
        /// When status_code is 0, logs successMSG and returns the data token, which is null if the
        /// reply has no data key. Any other status is logged with its code and returns an empty
        /// JObject, as does an empty response. JObject.Parse throws on text that is not a JSON
        /// object, and nothing here catches it.
        /// </summary>
        public static Newtonsoft.Json.Linq.JToken GetResponseJsonData(string respones, string successMSG, string errorCodeMSG)
        {
            if (!string.IsNullOrEmpty(respones))
            {
                var jsonObject = Newtonsoft.Json.Linq.JObject.Parse(respones);
                var statusCode = jsonObject[STATUSCODE];
                if (statusCode is not null && (int)statusCode == 0)
                {
                    ToolSet.Current.Logger?.Info($"{successMSG}");
                    return jsonObject[DATA];
                }
                else
                {
                    ToolSet.Current.Logger?.Error($"{errorCodeMSG}，code={statusCode}");
                }
            }

            return new Newtonsoft.Json.Linq.JObject();
        }

        public static async Task<Dictionary<long, string>> GetResponseDrawlineData(string data, OperationType type)
        {
            Newtonsoft.Json.Linq.JToken? jsonData = null;
            // Only New and Modify send anything: New posts to the add endpoint, Modify puts to the
            // update endpoint, and any other type returns an empty map without a request.
            if (OperationType.New.Equals(type))
            {
                ToolSet.Current.Logger?.Info($"Upload new drawline, data={data}");
                jsonData = GetResponseJsonData(await DrawlineHttpCommonRequestAsync(
                        IDrawLineHttpHelper.HttpMethod.POST,
                        "https://drawline.example/metadata/lines/v1/add_line",
                        "application/json",
                        data,
                        string.Empty), 
                    "Upload New Lines Successed!", "Upload New Lines to cloud error");
            }
            else if (OperationType.Modify.Equals(type))
            {
                ToolSet.Current.Logger?.Info($"Upload modified drawline data ={data}!");
                jsonData = GetResponseJsonData(await DrawlineHttpCommonRequestAsync(
                        IDrawLineHttpHelper.HttpMethod.PUT,
                        "https://drawline.example/metadata/lines/v1/update_line",
                        "application/json",
                        data!,
                        string.Empty), 
                    "Upload modified drawline Successed!", "update cloud drawline error");                
            }
            else
            {
                return new Dictionary<long, string>();
            }

            // The empty JObject returned for a failed call has no values, so failures end here
            // with an empty map.
            if(jsonData is not null && jsonData.HasValues)
            {
                var result = new Dictionary<long, string>();
                // Only an array under data yields entries. Each item needs both line_id and
                // version, and a repeated line_id makes Add throw.
                if (jsonData.Value<Newtonsoft.Json.Linq.JArray>() is Newtonsoft.Json.Linq.JArray list)
                { 
                    foreach (var item in list)
                    {
                        var lineID = item[LINEID];
                        var version = item[VERSION];
                        if (lineID != null && version != null)
                        {
                            result.Add((long)lineID, version.ToString());
                        }
                    }
                }
                return result;
            }

            return new Dictionary<long, string>();
        }

        /// <summary>
        /// These are the keys that GetResponseJsonData and GetResponseDrawlineData read from cloud
        /// replies.
        /// </summary>
        public const string STATUSCODE = "status_code";
        public const string DATA = "data";
        public const string LINEID = "line_id";
        public  const string VERSION = "version";

        /// <summary>
        /// MIME strings for the contentType argument of DrawlineHttpCommonRequestAsync.
        /// </summary>
        public class HttpContentType
        {
            public const string URLENCODED = "application/x-www-form-urlencoded"; //普通post表单提交
            public const string FORMDATA = "multipart/form-data";
            public const string JSON = "application/json";
            public const string TEXT = "text/xml";
        }

        /// <summary>
        /// 自定义相等比较器
        /// </summary>
        internal class PointEqualityComparer : IEqualityComparer<Point>
        {
            /// <summary>
            /// Two points count as equal when both coordinates differ by less than epsilon. That is
            /// not transitive, so in a chain of near points the HashSet keeps whichever was added
            /// first and drops later points within epsilon of it.
            /// </summary>
            private readonly double _epsilon = 0.0001;

            public PointEqualityComparer(double epsilon)
            {
                this._epsilon = epsilon;
            }

            public bool Equals(Point p1, Point p2)
            {
                return Math.Abs(p1.X - p2.X) < _epsilon && Math.Abs(p1.Y - p2.Y) < _epsilon;
            }

            public int GetHashCode(Point p)
            {
                // A constant hash puts every point in one bucket, so Equals alone decides whether
                // points within epsilon are merged.
                return 0;
            }
        }
    }
    #endregion

    /// <summary>
    /// 查询当前周期当前页面的云端画线
    /// </summary>
	public class CloudMetaDataResponse
    {
        /// <summary>
        /// The collections default to empty, so a reply with no data key still leaves Data as a
        /// non-null empty list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("status_code")]
        public int Code { get; set; }

        [Newtonsoft.Json.JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("data")]
        public List<MetaDataResponseData> Data { get; set; } = new List<MetaDataResponseData>();
    }

    /// <summary>
    /// 查询周期
    /// </summary>
    public class MetaDataResponseData
    {
        [Newtonsoft.Json.JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("lines")]
        public List<MetaDataLineModel> LineList { get; set; } = new List<MetaDataLineModel>();
    }

    /// <summary>
    /// 画线编号跟版本号
    /// </summary>
    public class MetaDataLineModel
    {
        [Newtonsoft.Json.JsonProperty("line_id")]
        public long ID { get; set; }

        /// <summary>
        /// Source defaults to 1 when the reply omits it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("source")]
        public int Source { get; set; } = 1;

        [Newtonsoft.Json.JsonProperty("version")]
        public string Version { get; set; } = string.Empty;
    }

    /// <summary>
    /// 删除画线
    /// </summary>
    public class DeletelinesReuqest
    {
        /// <summary>
        /// The delete request groups lines by period and page, and each group carries a list of
        /// line IDs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("lines")]
        public List<DeleteRequestData> Lines { get; set; } = new List<DeleteRequestData>();
    }

    public class DeleteRequestData
    {
        [Newtonsoft.Json.JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("line_ids")]
        public List<long> IDs { get; set; } = new List<long>();
    }

    /// <summary>
    /// 下载画线数据Request
    /// </summary>
    public class DrawlineDownloadRequestModel
    {
        [Newtonsoft.Json.JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// The download request names lines only by ID, all within one market and code.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("line_list")]
        public List<long> LineList { get; set; } = new List<long>();
    }

    public class DownloadLinesResponse
    {
        [Newtonsoft.Json.JsonProperty("status_code")]
        public int Code { get; set; }

        [Newtonsoft.Json.JsonProperty("status_msg")]
        public string Mssage { get; set; } = string.Empty;

        /// <summary>
        /// Data defaults to an empty object, so a reply with no data key still leaves Data
        /// non-null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public DownloadLineResponseData Data { get; set; } = new DownloadLineResponseData();
    }

    public class DownloadLineResponseData
    {
        [Newtonsoft.Json.JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("line_list")]
        public List<DownloadLineModel> LineList { get; set; } = new List<DownloadLineModel>();
    }

    /// <summary>
    /// 下载的画线详细数据model
    /// </summary>
    public class DownloadLineModel
    {
        [Newtonsoft.Json.JsonProperty("line_id")]
        public long ID { get; set; }

        [Newtonsoft.Json.JsonProperty("version")]
        public string Version { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;
    }

    /// <summary>
    /// 编辑过的画线Request
    /// </summary>
    public class ModifiedLinesRequest
    {
        /// <summary>
        /// Unlike the items of the upload request, each modified line also carries a version.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("market")]
        public string Market { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("hq_code")]
        public string Code { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("device_id")]
        public string DeviceID { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("lines")]
        public List<ModifiedRequestData> LineList { get; set; } = new List<ModifiedRequestData>();
    }

    public class ModifiedRequestData
    {
        [Newtonsoft.Json.JsonProperty("line_id")]
        public long ID { get; set; }

        [Newtonsoft.Json.JsonProperty("line_type")]
        public int LineType { get; set; }

        [Newtonsoft.Json.JsonProperty("period")]
        public string Period { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("page")]
        public string Page { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("version")]
        public string Version { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("line_data")]
        public string LineXmlData { get; set; } = string.Empty;
    }
}
