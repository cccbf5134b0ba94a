/*
 * Rebuilds chart drawing objects from saved XML and keeps the per-account folder where that
 * drawing data lives. A caller passes a line node to GetDrawLineFromXml, which has
 * CreateGraphicsFromXml make the typed object from the LineType attribute. ReadAttributeNodes then
 * applies each other attribute through a lazily built table of handlers, and the child nodes
 * supply base points, key points and per-level settings. Extension and arrow defaults are then
 * settled per line type, and the key points are mapped onto the chart's time axis. Read failures
 * are logged and reported to the monitoring center, so callers get null or a partly filled object
 * rather than an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.UI.Commands;
using Weldalio.Sdk.Apm;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using static Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool.DrawlineCloudStorageManager;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.Common;
using Microsoft.Win32;
using CefSharp;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Graphics = Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    /// <summary>
    /// Holds shared constants and static helpers only; the handler table and the cached folder path
    /// are the only state and live for the whole process.
    /// </summary>
    public static class DrawLineCommon
    {
        /// <summary>
        /// Last segment of the per-account storage path that DrawLineFolder builds.
        /// </summary>
        public const string DRAWLINEDATADIR = "DrawLine_New";
        public const string UNLOCKDRAWLINETIP = "请先解锁画线";

        //自由画线功能  2018/4/21
        public const string GRAFFILINEUNABLECROSS = "自由画线不支持跨周期!";

        /// <summary>
        /// Extension flags stored in a line's ExtendLine as single bits: 256 is 1 &lt;&lt; 8, 128
        /// is 1 &lt;&lt; 7, 64 is 1 &lt;&lt; 6, 32 is 1 &lt;&lt; 5 and 16 is 1 &lt;&lt; 4. The
        /// reading code below writes these as shift expressions rather than through the names.
        /// </summary>
        public const int StartAndEnd = 256;
        public const int Start = 128;
        public const int End = 64;
        public const int NoExtend = 32;
        public const int Extend = 16;
        /// <summary>
        /// Combined flag: 12 is Left (8) plus Right (4), the value the reader writes as 1 &lt;&lt;
        /// 3 | 1 &lt;&lt; 2.
        /// </summary>
        public const int LeftAndRight = 12;
        public const int Left = 8;
        public const int Right = 4;
        /// <summary>
        /// Combined flag: 3 is Up (2) plus Down (1), the value the reader assigns as a plain 3.
        /// </summary>
        public const int UpAndDown = 3;
        public const int Up = 2;
        public const int Down = 1;
        /// <summary>
        /// Arrow values are plain numbers rather than bits, although 3 for both ends equals 1 plus
        /// 2. The ArrowType handler maps anything outside 1 to 4 onto 4.
        /// </summary>
        public const int ArrowStart = 1;
        public const int ArrowEnd = 2;
        public const int ArrowStartAndEnd = 3;
        public const int NoArrow = 4;

        /// <summary>
        /// Account of the current login token; it is read fresh on every call, so DrawLineFolder
        /// follows account switches.
        /// </summary>
        public static string UserName
        {
            get { return NewProtocol.CurrentToken.Info.Account; }
        }

        /// <summary>
        /// Last folder path handed out; it is compared against the freshly built path to decide
        /// when to check the disk again.
        /// </summary>
        private static string _drawLineFolder;

        /// <summary>
        /// Builds the base directory plus users, the account name and DRAWLINEDATADIR on each get.
        /// For account "abc" the result ends in users\abc\DrawLine_New. The directory is created
        /// only when the path differs from the cached one, so repeat reads for the same account do
        /// no disk work.
        /// </summary>
        public static string DrawLineFolder
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory + "users\\" + UserName + "\\" + DRAWLINEDATADIR;
                if (_drawLineFolder != folder)
                {
                    // The path is built from the current account. If the account changes later,
                    // the cached folder is rebuilt for the new account.
                    _drawLineFolder = folder;
                    if (!Directory.Exists(_drawLineFolder))
                        Directory.CreateDirectory(_drawLineFolder);
                }
                return _drawLineFolder;
            }
        }

        /// <summary>
        /// Entry point for one saved line: builds the object from XML and then maps its stored
        /// points onto the current chart. The points are placed using the full list of bar times,
        /// the X position and time of the first visible bar, and that bar's index in the full list.
        /// Returns null when creation fails.
        /// </summary>
        public static Graphics.GraphicsBase GetDrawLineFromXml(DrawLineChartFunction func, XmlNode drawlineNode, List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            Graphics.GraphicsBase drawlineItem = CreateGraphicsFromXml(func, drawlineNode);
            if (drawlineItem != null)
            {
                // The chart function must be set before XmlPointToKeyPoint runs, since placing the
                // points may depend on it.
                drawlineItem.ChartFunction = func;
                // On candle charts an empty time list leaves no bar to anchor the points to, so
                // the line is kept but marked not drawable instead of being mapped.
                if (func.IsCandle())
                {
                    if (allDateTimes.Count > 0)
                        drawlineItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    else
                        drawlineItem.CanDraw = false;
                }
                else
                    drawlineItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
            }
            return drawlineItem;
        }

        #region 读取画线xml配置

        /// <summary> 读Attribute节点
        /// 返回
        /// true 此线条可用
        /// false 不可用
        /// </summary>
        private static Dictionary<string, Func<string, Graphics.GraphicsBase, int, object>> functions;
        /// <summary>
        /// Maps an attribute name to a handler that takes the attribute text, the target object and
        /// the line type. Most handlers return a bool, but the ExtendLine handler returns the
        /// resolved int flag. ReadAttributeNodes looks at the result only for ExtendLine,
        /// BackgroundBrushKey, BackgroundVisible, the two unit sizes and ArrowType. Any attribute
        /// whose name is missing from the table is kept in ExtraProperty.
        /// </summary>
        private static Dictionary<string, Func<string, Graphics.GraphicsBase, int, object>> Functions
        {
            get
            {
                // The table is built on first access and then reused for every later read.
                if (functions == null)
                {
                    functions = new Dictionary<string, Func<string, Graphics.GraphicsBase, int, object>>();
                    // Cloud id must parse as a long; otherwise the object keeps its current id and
                    // the handler reports false.
                    functions.Add(DrawlineConfigNames.CloudId, (nodevalue, graphics, lineType) =>
                    {
                        if (long.TryParse(nodevalue, out long tempCloudId)) { graphics.CloudID = tempCloudId; return true; }
                        else return false;
                    });
                    // These attributes need no handler work, but they must be in the table so they
                    // are not copied into ExtraProperty.
                    functions.Add(DrawlineConfigNames.LineType, AcceptAttribute);
                    functions.Add(DrawlineConfigNames.LineName, AcceptAttribute);
                    functions.Add(DrawlineConfigNames.IsVisible, AcceptAttribute);
                    // Thickness is clamped to 1..4 and then truncated toward zero: "0.5" becomes
                    // 1, "2.7" becomes 2 and "6" becomes 4. Text that does not parse leaves the
                    // thickness unchanged.
                    functions.Add(DrawlineConfigNames.LineThickness, (nodevalue, graphics, lineType) =>
                    {
                        if (double.TryParse(nodevalue, out double res))
                        {
                            if (res < 1) res = 1;
                            else if (res > 4) res = 4;
                            graphics.LineThickness = (int)res;
                            return true;
                        }
                        else return false;
                    });
                    // Font family is applied only to text-based drawings; for other drawings it is
                    // ignored and the handler reports false.
                    functions.Add(DrawlineConfigNames.TextFontFamilyName, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase)
                        {
                            graphics.TextFontFamilyName = nodevalue; return true;
                        }
                        else return false;
                    });
                    // Flags in these handlers are true only for the exact text "1"; "true", "yes"
                    // or any other value turns them off.
                    functions.Add(DrawlineConfigNames.IsCrossPeriodLine, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.IsCrossPeriodLine = true;
                        else graphics.IsCrossPeriodLine = false;
                        return true;
                    });
                    // Period id is stored as given, even when it is empty.
                    functions.Add(DrawlineConfigNames.PeriodID, (nodevalue, graphics, lineType) =>
                    {
                        graphics.PeriodID = nodevalue;
                        return true;
                    });
                    functions.Add(DrawlineConfigNames.TextFontBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        // The brush key is accepted only when the theme has a brush under that
                        // name, so unknown keys keep the object's current text brush.
                        if (graphics is Graphics.GraphicsTextBase && Theme.Brushes[nodevalue] != null)
                        {
                            graphics.TextFontBrushKey = nodevalue; return true;
                        }
                        else return false;
                    });
                    // TextContent and Context both fill the same text property. Empty values are
                    // skipped so they cannot wipe text that another attribute has already set.
                    functions.Add(DrawlineConfigNames.TextContent, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase && !string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.TextContent = nodevalue; return true;
                        }
                        else return false;
                    });
                    functions.Add(DrawlineConfigNames.Context, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase && !string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.TextContent = nodevalue; return true;
                        }
                        else
                            return false;
                    });
                    // Title fills the text only while it is still empty. If Title comes first, a
                    // later TextContent or Context overwrites it; if it comes later, it is
                    // skipped. Either way the content attributes win.
                    functions.Add(DrawlineConfigNames.Title, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase && string.IsNullOrEmpty(graphics.TextContent) && !string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.TextContent = nodevalue; return true;
                        }
                        else
                            return false;
                    });
                    // Bold is ignored for non-text drawings, but the handler still reports true
                    // for them.
                    functions.Add(DrawlineConfigNames.TextBold, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase)
                        {
                            if (nodevalue.ToLower() == "1") graphics.TextBold = true;
                            else graphics.TextBold = false;
                        }
                        return true;
                    });
                    functions.Add(DrawlineConfigNames.TextUnderline, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.TextUnderline = true;
                        else graphics.TextUnderline = false;
                        return true;
                    });
                    // A font size that does not parse falls back to 14; a parsed value is used
                    // without any range check.
                    functions.Add(DrawlineConfigNames.TextFontSize, (nodevalue, graphics, lineType) =>
                    {
                        if (double.TryParse(nodevalue, out double res))
                        {
                            graphics.TextFontSize = res;
                        }
                        else
                        {
                            graphics.TextFontSize = 14d;
                        }
                        return true;
                    });
                    functions.Add(DrawlineConfigNames.TextBorderVisible, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsTextBase)
                        {
                            if (nodevalue.ToLower() == "1") graphics.BorderVisible = true;
                            else graphics.BorderVisible = false;
                            return true;
                        }
                        else return false;
                    });
                    // Zero, negative and unparsable lengths all become -1, for example "0" gives
                    // -1 and "20" gives 20.
                    functions.Add(DrawlineConfigNames.TextMaxLength, (nodevalue, graphics, lineType) =>
                    {
                        if (int.TryParse(nodevalue, out int res))
                        {
                            if (res <= 0) res = -1;
                            graphics.TextMaxLength = res;
                        }
                        else
                            graphics.TextMaxLength = -1;
                        return true;
                    });
                    functions.Add(DrawlineConfigNames.IsLocked, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.Locked = true;
                        else graphics.Locked = false;
                        return true;
                    });
                    // Line brush key is stored without checking that the theme has such a brush.
                    functions.Add(DrawlineConfigNames.LineBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        graphics.LineBrushKey = nodevalue;
                        return true;
                    });
                    // An empty key hides the background. A key the theme's solid brushes do not
                    // know returns false without changing visibility here. In both cases
                    // ReadAttributeNodes then hides the background and blocks a later
                    // BackgroundVisible attribute from showing it again.
                    functions.Add(DrawlineConfigNames.BackgroundBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        if (string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.BackgroundVisible = false;
                            return false;
                        }
                        if (Theme.SolidColorBrushes[nodevalue] == null) return false;
                        graphics.BackgroundBrushKey = nodevalue;
                        return true;
                    });
                    // Opacity values are stored without clamping; text that does not parse resets
                    // the value to fully opaque (1).
                    functions.Add(DrawlineConfigNames.LineOpacity, (nodevalue, graphics, lineType) =>
                    {
                        if (double.TryParse(nodevalue, out double res))
                        {
                            graphics.LineOpacity = res;
                        }
                        else
                            graphics.LineOpacity = 1D;
                        return true;
                    });
                    // Only "0" hides the background. The handler's result is combined in
                    // ReadAttributeNodes with any earlier failed brush key, so a missing brush
                    // still keeps the background hidden.
                    functions.Add(DrawlineConfigNames.BackgroundVisible, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "0")
                        {
                            graphics.BackgroundVisible = false;
                            return false;
                        }
                        else
                        {
                            graphics.BackgroundVisible = true;
                            return true;
                        }
                    });
                    functions.Add(DrawlineConfigNames.BackgroundOpacity, (nodevalue, graphics, lineType) =>
                    {
                        if (double.TryParse(nodevalue, out double res))
                        {
                            graphics.BackgroundOpacity = res;
                        }
                        else graphics.BackgroundOpacity = 1D;
                        return true;
                    });
                    // Dash style is kept as a raw integer; text that does not parse resets it to
                    // 0.
                    functions.Add(DrawlineConfigNames.DashLineType, (nodevalue, graphics, lineType) =>
                    {
                        if (int.TryParse(nodevalue, out int res))
                        {
                            graphics.DashLineType = res;
                        }
                        else graphics.DashLineType = 0;
                        return true;
                    });
                    functions.Add(DrawlineConfigNames.IsShowTextMark, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.IsShowTextMark = true;
                        else graphics.IsShowTextMark = false;
                        return true;
                    });

                    // An empty adjustment state is ignored, so the object keeps whatever value it
                    // already had.
                    functions.Add(DrawlineConfigNames.FuQuanState, (nodevalue, graphics, lineType) =>
                    {
                        if (!string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.FuquanState = nodevalue;
                        }
                        return true;
                    });

                    // Arrow settings apply only to line types 49, 48, 16 and 62; other types
                    // ignore the value. The handler still returns true whenever the attribute is
                    // present, which tells ReadAttributeNodes not to apply its default arrow. Any
                    // parsed value outside 1..4 becomes 4, for example "7" gives 4.
                    functions.Add(DrawlineConfigNames.ArrowType, (nodevalue, graphics, lineType) =>
                    {
                        if (lineType == 49 || lineType == 48 || lineType == 16 || lineType == 62) //趋势线、射线、延长线、线段需要保存是否显示前头
                        {
                            if (int.TryParse(nodevalue, out int res))
                            {
                                if (res == 1) res = 1;
                                else if (res == 2) res = 2;
                                else if (res == 3) res = 3;
                                else if (res == 4) res = 4;
                                else res = 4;
                                graphics.ArrowType = res;
                            }
                        }
                        return true;
                    });
                    // Resolves the stored extension value and returns it to ReadAttributeNodes,
                    // which uses it later in CreateGraphicsFromXml. A stored 0 is replaced by a
                    // per-type default: type 49 and 54 get 12 (left and right), 16 and 62 get 32
                    // (none), 48 gets 64, 55 gets 3 (up and down), and other types get 32. For
                    // type 48 a stored 16 becomes 12.
                    functions.Add(DrawlineConfigNames.ExtendLine, (nodevalue, graphics, lineType) =>
                     {
                         if (int.TryParse(nodevalue, out int res))
                         {
                             if (res == 0)//兼容以前 xml 配置延长线的位置不存在
                             {
                                 if (lineType == 49) res = 1 << 3 | 1 << 2; //向左右延长
                                 else if (lineType == 16) res = 1 << 5; //不延长
                                 else if (lineType == 48) res = 1 << 6; //向右延长
                                 else if (lineType == 62) res = 1 << 5; //线段，不延长
                                 else if (lineType == 54) res = 1 << 3 | 1 << 2; //平行线向左右延长
                                 else if (lineType == 55) res = 3; //通道线上下延长
                                 else res = 1 << 5;
                             }
                             else if (res == 16 && lineType == 48) res = 1 << 3 | 1 << 2;
                             graphics.ExtendLine = res;
                         }
                         else
                         {
                             if (lineType == 49) res = 1 << 3 | 1 << 2; //趋势线兼容
                             else if (lineType == 16)
                             {
                                 res = 1 << 5;
                                 graphics.ExtendLine = res;
                             }
                             else if (lineType == 48) res = 1 << 6;
                             else if (lineType == 62)
                             {
                                 res = 1 << 5;
                                 graphics.ExtendLine = res;
                             }
                             else if (lineType == 54)
                             {
                                 res = 1 << 3 | 1 << 2;
                                 graphics.ExtendLine = res;
                             }
                             else if (lineType == 55)
                             {
                                 res = 3;
                                 graphics.ExtendLine = res;
                             }
                             else graphics.ExtendLine = 1 << 5;
                         }
                         return res;
                     });
                    // Parses the text as WPF path markup and flattens any curves into straight
                    // segments. Bad markup throws, and ReadAttributeNodes catches, logs and skips
                    // that attribute. Drawings that are not graffiti lines ignore the value.
                    functions.Add(DrawlineConfigNames.GraffitiPath, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsGraffitiLine graphicsGraffitiLine)
                            graphicsGraffitiLine.GraffitiPath = Geometry.Parse(nodevalue).GetFlattenedPathGeometry();
                        return true;
                    });
                    // The two unit-size handlers return false when the drawing is not a graffiti
                    // line or the number does not parse. ReadAttributeNodes then stops reading and
                    // reports the whole line as unusable.
                    functions.Add(DrawlineConfigNames.OriginXUnitWidth, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsGraffitiLine graphicsGraffitiLine)
                        {
                            if (double.TryParse(nodevalue, out double res))
                            {
                                graphicsGraffitiLine.OriginXUnitWidth = res;
                                return true;
                            }
                        }
                        return false;

                    });
                    functions.Add(DrawlineConfigNames.OriginYUnitHeight, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsGraffitiLine graphicsGraffitiLine)
                        {
                            if (double.TryParse(nodevalue, out double res))
                            {
                                graphicsGraffitiLine.OriginYUnitHeight = res;
                                return true;
                            }
                        }
                        return false;
                    });
                    // These flag handlers report false for drawings of another kind;
                    // ReadAttributeNodes does not act on that result.
                    functions.Add(DrawlineConfigNames.InitOverTurnState, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsGraffitiLine graffitiLine)
                        {
                            if (nodevalue.ToLower() == "1") graffitiLine.InitOverTurnState = true;
                            else graffitiLine.InitOverTurnState = false;
                            return true;
                        }
                        return false;
                    });
                    functions.Add(DrawlineConfigNames.IsNewTypeFib, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is Graphics.GraphicsFibPeriodLine fibLine)
                        {
                            if (nodevalue.ToLower() == "1") fibLine.IsNewTypeFib = true;
                            else fibLine.IsNewTypeFib = false;
                            return true;
                        }
                        return false;
                    });
                }
                return functions;
            }
        }

        /// <summary>
        /// Applies every attribute of a line element to the new object and returns false when the
        /// line should not be used. That happens when either input is null, when LineType is
        /// missing or not an integer, or when a unit-size handler fails. extendLine starts at 32
        /// (no extension) and ends as the ExtendLine handler's result or a per-type default.
        /// CreateGraphicsFromXml needs this value to settle the final extension.
        /// </summary>
        private static bool ReadAttributeNodes(Graphics.GraphicsBase graphicsItem, XmlAttributeCollection xmlAttribute, out int extendLine)
        {
            extendLine = 1 << 5;
            if (graphicsItem == null || xmlAttribute == null) return false;
            bool backgroundVisible = true;
            bool isExistExtendLine = false;
            bool isExistArrowType = false;
            int lineType;
            // The line type is read by name before the loop, because several handlers and the
            // defaults below depend on it whatever the attribute order.
            if (!int.TryParse(xmlAttribute.GetNamedItem(DrawlineConfigNames.LineType)?.Value, out lineType)) { return false; }
            foreach (var itemSub in xmlAttribute)
            {
                XmlNode node = itemSub as XmlNode;
                // Attributes with a null value are skipped and neither handled nor stored.
                if (node != null && node.Value != null)
                {
                    string nodeName = node.Name;
                    if (!string.IsNullOrEmpty(nodeName))
                    {
                        try
                        {
                            if (Functions.TryGetValue(nodeName, out Func<string, Graphics.GraphicsBase, int, object> func))
                            {
                                var res = func(node.Value, graphicsItem, lineType);
                                // Results are checked by attribute name, since only these handlers
                                // return values that change the outcome.
                                if (DrawlineConfigNames.ExtendLine == nodeName)
                                {
                                    isExistExtendLine = true;
                                    extendLine = (int)res;
                                }
                                else if (DrawlineConfigNames.BackgroundBrushKey == nodeName)
                                {
                                    // A failed brush key is remembered in backgroundVisible, so a
                                    // BackgroundVisible attribute later in the list cannot show
                                    // the background again.
                                    if (!(bool)res)
                                    {
                                        graphicsItem.BackgroundVisible = false; backgroundVisible = false;
                                    }
                                }
                                else if (DrawlineConfigNames.BackgroundVisible == nodeName)
                                {
                                    graphicsItem.BackgroundVisible = (bool)res && backgroundVisible;
                                }
                                else if (nodeName == DrawlineConfigNames.OriginXUnitWidth || nodeName == DrawlineConfigNames.OriginYUnitHeight)
                                {
                                    if (!(bool)res) return false;
                                }
                                else if (nodeName == DrawlineConfigNames.ArrowType)
                                {
                                    isExistArrowType = (bool)res;
                                }
                            }
                            else
                            {
                                // Attributes with no handler are kept as raw text, so their values
                                // are still available on the object.
                                graphicsItem.ExtraProperty[nodeName] = node.Value;
                            }

                            // This runs after every attribute rather than once at the end. Until
                            // an ArrowType attribute has been seen, types 49, 48 and 16 get arrow
                            // 4 and type 62 gets arrow 2. A later ArrowType attribute overwrites
                            // that default.
                            if (!isExistArrowType)
                            {
                                if (lineType == 49 || lineType == 48 || lineType == 16) //趋势线、射线、延长线需要前头
                                {
                                    graphicsItem.ArrowType = 4;
                                }
                                else if (lineType == 62) //线段需要保存前头
                                {
                                    graphicsItem.ArrowType = 2;
                                }
                            }

                            // Extension defaults are also applied after each attribute until an
                            // ExtendLine attribute appears. For example, type 55 without that
                            // attribute leaves extendLine at 3. For types not listed, the object's
                            // ExtendLine is set to 0 and extendLine stays 32.
                            if (!isExistExtendLine)
                            {
                                if (lineType == 49) extendLine = 1 << 3 | 1 << 2; //趋势线兼容
                                else if (lineType == 16) extendLine = 1 << 5;
                                else if (lineType == 48) extendLine = 1 << 6;
                                else if (lineType == 62) extendLine = 1 << 5;
                                else if (lineType == 54) extendLine = 1 << 3 | 1 << 2;
                                else if (lineType == 55) extendLine = 3;
                                else graphicsItem.ExtendLine = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing attribute is logged and reported, and the loop moves on.
                            // One bad value therefore does not discard the rest of the line.
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "DrawlineCloudStorageManager", Business = "ReadAttributeNodes" }, ex);
                            Weldalio.Core.Protocols.Logger.Info("ReadAttributeNodes error, " + ex.Message, true);
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Builds a drawing object from one saved line element without placing it on the chart. It
        /// reads the type and attributes first, then the child elements, then settles the extension
        /// for two-point line types. If attribute reading fails, the half-filled object is still
        /// returned rather than null. Any exception from the steps below is logged and gives null.
        /// </summary>
        public static Graphics.GraphicsBase CreateGraphicsFromXml(DrawLineChartFunction func, XmlNode lineNode)
        {
            try
            {
                Graphics.GraphicsBase graphicsItem = null;
                if (lineNode.Attributes == null) return graphicsItem;
                XmlAttributeCollection attNode = lineNode.Attributes;
                int lineType;
                if (lineNode != null && int.TryParse(attNode.GetNamedItem(DrawlineConfigNames.LineType)?.Value, out lineType))
                {
                    // The numeric line type picks the concrete drawing class; an unknown type
                    // gives null, which is returned as is.
                    graphicsItem = HelperFunctions.CreateGraphicsById(lineType);
                }

                if (graphicsItem == null || !ReadAttributeNodes(graphicsItem, attNode, out int extendLine))
                    return graphicsItem;
                // New drawings take the manager's current global visibility, overriding any
                // IsVisible attribute read just before.
                graphicsItem.IsVisible = DrawlineManager.GetInstance().IsVisibleState;

                var nodelist = lineNode?.ChildNodes;

                // Every level of a multi-level drawing is unchecked first. Only the levels listed
                // in DynamicLineConfig children with IsChecked "1" end up checked.
                if (graphicsItem is Graphics.GraphicsMultiScaleLinesBase)
                {
                    graphicsItem.LineConfigs.ForEach(x =>
                    {
                        x.IsChecked = false;
                    });
                }

                if (nodelist != null)
                {
                    foreach (var xmlNode in nodelist)
                    {
                        XmlNode node = xmlNode as XmlNode;
                        if (node != null)
                        {
                            string nodeName = node.Name;
                            // A BasePoint child sets the single base point, and a later one
                            // replaces an earlier one. Unknown attributes on it go to the point's
                            // ExtraProperty.
                            if (nodeName == DrawlineConfigNames.BasePoint)
                            {
                                XmlAttributeCollection attCollection = node.Attributes;
                                if (attCollection != null)
                                {
                                    KeyPointData keyPointData = new KeyPointData();
                                    foreach (var attnode in attCollection)
                                    {
                                        XmlNode attSubNode = attnode as XmlNode;
                                        if (attSubNode != null)
                                        {
                                            string itemName = attSubNode.Name;
                                            string value = attSubNode.Value;
                                            // Stored times go through TryParseExactDateTime, so
                                            // unreadable text leaves the default DateTime rather
                                            // than failing the read.
                                            if (itemName == DrawlineConfigNames.XTime)
                                            {
                                                keyPointData.RealTime = TryParseExactDateTime(value);
                                            }
                                            else if (itemName == DrawlineConfigNames.YData)
                                            {
                                                if (double.TryParse(value, out double price))
                                                {
                                                    keyPointData.Price = price;
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.OpenPrice)
                                            {
                                                if (double.TryParse(value, out double openPrice))
                                                {
                                                    keyPointData.OpenPrice = openPrice;
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.FuQuanState)
                                            {
                                                keyPointData.FuquanState = value;
                                            }
                                            else
                                            {
                                                keyPointData.ExtraProperty[itemName] = value;
                                            }
                                        }
                                    }
                                    graphicsItem.XmlBasePoint = keyPointData;
                                }
                            }
                            else if (nodeName == DrawlineConfigNames.KeyPoint)
                            {
                                bool isBasePoint = false;
                                XmlAttributeCollection attCollection = node.Attributes;
                                if (attCollection != null)
                                {
                                    KeyPointData keyPointData = new KeyPointData();
                                    foreach (var attnode in attCollection)
                                    {
                                        XmlNode attSubNode = attnode as XmlNode;
                                        if (attSubNode != null)
                                        {
                                            string itemName = attSubNode.Name;
                                            string value = attSubNode.Value;
                                            if (itemName == DrawlineConfigNames.IsBasePoint)
                                            {
                                                if (value?.ToLower() == "1") isBasePoint = true;
                                                else isBasePoint = false;
                                            }
                                            else if (itemName == DrawlineConfigNames.Distance)
                                            {
                                                if (int.TryParse(value, out int distance))
                                                {
                                                    keyPointData.Distance = distance;
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.XTime)
                                            {
                                                // "0" means no time was stored; XData is then used
                                                // in its place.
                                                if (value != "0")
                                                {
                                                    keyPointData.RealTime = TryParseExactDateTime(value);
                                                }
                                            }
                                            else if (itemName == "XData")
                                            {
                                                var time = attCollection.GetNamedItem(DrawlineConfigNames.XTime);
                                                if (time == null || string.IsNullOrEmpty(time.Value) || time.Value == "0")
                                                {
                                                    string tempTime = (attnode as XmlNode)?.Value;
                                                    if (!string.IsNullOrEmpty(tempTime))
                                                    {
                                                        // Text of 8 or more characters is an absolute time.
                                                        // Candle charts read it as a date string; other
                                                        // charts read it as a number and convert it with the
                                                        // SDK helper.
                                                        if (tempTime.Length >= 8)
                                                        {
                                                            if (func.IsCandle())
                                                            {
                                                                keyPointData.RealTime = TryParseExactDateTime(tempTime);
                                                            }
                                                            else
                                                            {
                                                                if (long.TryParse(tempTime, out long realTime))
                                                                {
                                                                    keyPointData.RealTime = Weldalio.Sdk.Helpers.from_garvitia_time(realTime);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Shorter text is a bar offset from the first key
                                                            // point already read. For example, if the first
                                                            // point sits at index 100 and the value is "5", the
                                                            // point moves to index 105 and its Distance becomes
                                                            // 5. With no earlier point, the value is ignored.
                                                            var first = graphicsItem.XmlPointData?.FirstOrDefault();
                                                            if (first != null)
                                                            {
                                                                if (int.TryParse(tempTime, out var offset))
                                                                {
                                                                    int index = func.DataProvider.CurDataCollection.XAxisDataHandler.GetIndexByDatetime(first.RealTime) + offset;
                                                                    keyPointData.RealTime = func.DataProvider.CurDataCollection.XAxisDataHandler.GetDatetimeByIndex(index);
                                                                    keyPointData.Distance = offset;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.YData)
                                            {
                                                if (double.TryParse(value, out double price))
                                                {
                                                    keyPointData.Price = price;
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.OpenPrice)
                                            {
                                                if (double.TryParse(value, out double openPrice))
                                                {
                                                    keyPointData.OpenPrice = openPrice;
                                                }
                                            }
                                            else if (itemName == DrawlineConfigNames.FuQuanState)
                                            {
                                                keyPointData.FuquanState = value;
                                            }
                                            else
                                            {
                                                keyPointData.ExtraProperty[itemName] = value;
                                            }
                                        }
                                    }

                                    // A key point flagged as base replaces XmlBasePoint instead of
                                    // joining the list, so it does not count towards the two-point
                                    // check below.
                                    if (isBasePoint)
                                    {
                                        graphicsItem.XmlBasePoint = keyPointData;
                                    }
                                    else
                                    {
                                        graphicsItem.XmlPointData.Add(keyPointData);
                                    }
                                }
                            }
                            else if (nodeName == DrawlineConfigNames.DynamicLineConfig)
                            {
                                // Level settings apply only to multi-level drawings; on other
                                // drawing types the child is ignored.
                                if (graphicsItem is Graphics.GraphicsMultiScaleLinesBase)
                                {
                                    var scaleLineAttributes = node.Attributes;
                                    SetMultiLineConfig(graphicsItem, scaleLineAttributes);
                                }
                            }
                        }
                    }
                }
                // Types 49, 48, 16 and 62 with exactly two points turn the side-based value into a
                // start/end flag. A value of 64 on type 48 stays 64. A value of 12 (left and
                // right) becomes 256 (both ends).
                if (graphicsItem.ID == 49 || graphicsItem.ID == 48 || graphicsItem.ID == 16 || graphicsItem.ID == 62)
                {
                    if (graphicsItem.XmlPointData.Count == 2)
                    {
                        if (graphicsItem.ID == 48 && extendLine == (1 << 6))//射线优先取原始数据
                        {
                            graphicsItem.ExtendLine = 1 << 6;
                        }
                        else if (extendLine == (1 << 3 | 1 << 2))
                        {
                            graphicsItem.ExtendLine = 1 << 8;
                        }
                        else if (extendLine == (1 << 3))
                        {
                            if (graphicsItem.XmlPointData[0].Distance < graphicsItem.XmlPointData[1].Distance)
                                graphicsItem.ExtendLine = 1 << 7;
                            else if (graphicsItem.XmlPointData[0].Distance > graphicsItem.XmlPointData[1].Distance)
                                graphicsItem.ExtendLine = 1 << 6;
                            else graphicsItem.ExtendLine = 1 << 7;
                        }
                        else if (extendLine == (1 << 2))
                        {
                            if (graphicsItem.XmlPointData[0].Distance < graphicsItem.XmlPointData[1].Distance)
                                graphicsItem.ExtendLine = 1 << 6;
                            else if (graphicsItem.XmlPointData[0].Distance > graphicsItem.XmlPointData[1].Distance)
                                graphicsItem.ExtendLine = 1 << 7;
                            else graphicsItem.ExtendLine = 1 << 6;
                        }
                    }
                }

                return graphicsItem;
            }
            catch (Exception ex)
            {
                // Any failure while building the drawing is logged with its full stack and
                // reported, and the caller receives null.
                Weldalio.Core.Protocols.Logger.Error("读取画线xml节点出错，" + ex.ToString(), true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "DrawlineCloudStorageManager", Business = "CreateGraphicsFromXml" }, ex);
                return null;
            }
        }

        /// <summary>
        /// Applies one DynamicLineConfig element to the level whose index it names. Nothing happens
        /// if the attributes are null, the index is missing or not an integer, or GetLineConfig
        /// returns null for that index. Unknown attributes are kept in the level's ExtraProperty.
        /// </summary>
        public static void SetMultiLineConfig(Graphics.GraphicsBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            if (scaleLineAttributes == null) return;
            var indexNode = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            if (indexNode != null && int.TryParse(indexNode.Value, out int index))
            {
                var lineConfig = graphicsMulti.GetLineConfig(index);
                if (lineConfig != null)
                {
                    // The opacity attribute takes effect only if a non-empty background brush key
                    // came earlier in the same element. If the opacity comes first, it forces
                    // opacity to 0 and the later brush key does not restore it.
                    bool hasBackGround = false;
                    foreach (var attnode in scaleLineAttributes)
                    {
                        XmlNode attSubNode = attnode as XmlNode;
                        if (attSubNode != null)
                        {
                            var itemName = attSubNode.Name;
                            // A null attribute value is treated as empty text, so the checks below
                            // never see null.
                            var itemValue = attSubNode.Value ?? "";
                            if (itemName == DrawlineConfigNames.DynamicLineScale)
                            {
                                // A scale that does not parse leaves the level's current scale
                                // unchanged.
                                if (double.TryParse(itemValue, out double scale))
                                {
                                    lineConfig.Scale = scale;
                                }
                            }
                            else if (itemName == DrawlineConfigNames.DynamicLineIndex) continue;
                            else if (itemName == DrawlineConfigNames.DynamicLineIsChecked)
                            {
                                if (itemValue?.ToLower() == "1") lineConfig.IsChecked = true;
                                else lineConfig.IsChecked = false;
                            }
                            else if (itemName == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                            {
                                // An empty brush key makes the level transparent and keeps the
                                // existing brush.
                                if (string.IsNullOrEmpty(itemValue)) lineConfig.Opacity = 0;
                                else
                                {
                                    hasBackGround = true; lineConfig.Brushkey = itemValue;
                                }
                            }
                            else if (itemName == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                            {
                                if (hasBackGround)
                                {
                                    // When a brush is present but the opacity text does not parse,
                                    // the level keeps its current opacity.
                                    if (double.TryParse(itemValue, out double opacity)) lineConfig.Opacity = opacity;
                                }
                                else
                                    lineConfig.Opacity = 0;
                            }
                            else lineConfig.ExtraProperty[itemName] = itemValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 兼容旧的时间格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime TryParseExactDateTime(string time)
        {
            // TryParseExact sets dt to the default DateTime when it fails. A failed exact parse
            // therefore falls through to the final return and still gives the default value.
            DateTime dt;
            try
            {
                // Null or empty input gives the default DateTime without any parsing.
                if (string.IsNullOrEmpty(time))
                {
                    return default(DateTime);
                }

                // The input length decides the format. 8 characters are read as date only, 9 to 12
                // as date plus hours and minutes, and longer values as date plus seconds. All of
                // these use the invariant culture. Only an exact-length match succeeds, so an
                // 11-character value gets the default DateTime.
                if (time.Length == "yyyyMMdd".Length)
                {
                    string dewy = "yyyyMMdd";
                    if (DateTime.TryParseExact(time, dewy, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (time.Length > "yyyyMMdd".Length && time.Length <= "yyyyMMddHHmm".Length)
                {
                    string fourdewy = "yyyyMMddHHmm";
                    if (DateTime.TryParseExact(time, fourdewy, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (time.Length > "yyyyMMddHHmm".Length)
                {
                    string dows = "yyyyMMddHHmmss";
                    if (DateTime.TryParseExact(time, dows, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (DateTime.TryParse(time, out dt))
                {
                    return dt;
                }
                else
                {
                    return default(DateTime);
                }
            }
            catch
            {
                return default(DateTime);
            }
            return dt;
        }

        /// <summary>
        /// Handler that accepts any attribute without changing the object. Its only job is to keep
        /// the named attributes out of ExtraProperty.
        /// </summary>
        internal static object AcceptAttribute(string nodevalue, Graphics.GraphicsBase graphics, int lineType)
        {
            return true;
        }

        #endregion
    }
}
