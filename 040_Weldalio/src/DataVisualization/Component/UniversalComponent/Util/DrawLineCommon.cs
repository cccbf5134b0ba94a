/*
 * Turns saved XML drawing-line records into chart graphics objects and manages the per-user folder
 * those records live in. CreateGraphicsFromXml reads a line element's LineType attribute, creates
 * the matching graphics object, and passes its attributes to ReadAttributeNodes.
 * ReadAttributeNodes sends each attribute to a handler in the Functions table and derives a
 * provisional extend mode. The element's BasePoint, KeyPoint and DynamicLineConfig child nodes
 * then fill in base and key points and per-scale-line settings. GetDrawLineFromXml wraps this and
 * maps the stored points onto the chart's time axis; TryParseExactDateTime turns the compact digit
 * timestamps used in the XML into DateTime values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using System.IO;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Models;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public static class DrawLineCommon
    {
        /// <summary>
        /// 画线数据保存目录
        /// </summary>
        public const string DRAWLINEDATADIR = "DrawLine_New";

        /// <summary>
        /// 请先解锁画线提示
        /// </summary>
        public const string UNLOCKDRAWLINETIP = "请先解锁画线";
        /// <summary>
        /// 自由画线不支持跨周期
        /// </summary>
        public const string GRAFFILINEUNABLECROSS = "自由画线不支持跨周期!";
        /// <summary>
        /// Extend-mode flags. Each is a power of two, so the combined values are bitwise unions:
        /// LeftAndRight 12 is Left 8 | Right 4, and UpAndDown 3 is Up 2 | Down 1. Left, Right and
        /// LeftAndRight describe the stored direction and are turned into Start, End or StartAndEnd
        /// once the point order is known.
        /// </summary>
        public const int StartAndEnd = 256;
        public const int Start = 128;
        public const int End = 64;
        public const int NoExtend = 32;
        public const int Extend = 16;
        public const int LeftAndRight = 12;
        public const int Left = 8;
        public const int Right = 4;
        public const int UpAndDown = 3;
        public const int Up = 2;
        public const int Down = 1;
        /// <summary>
        /// Arrow modes form their own small value set and are not extend flags. ArrowStartAndEnd 3
        /// equals ArrowStart 1 | ArrowEnd 2, and NoArrow 4 is the fallback for any value outside
        /// 1..4.
        /// </summary>
        public const int ArrowStart = 1;
        public const int ArrowEnd = 2;
        public const int ArrowStartAndEnd = 3;
        public const int NoArrow = 4;

        /// <summary>
        /// Caches the resolved folder path. Once it is set, DrawLineFolder never rebuilds it, so it
        /// keeps the account that was current on first access.
        /// </summary>
        private static string _drawLineFolder;

        public static string UserName => CurrentToken.Info.Account;

        public static string DrawLineFolder
        {
            get
            {
                // The path is built and the directory created only while the cache is null or
                // empty, so later reads are a plain field return.
                if (string.IsNullOrEmpty(_drawLineFolder))
                {
                    // The layout is the application base directory, then users\, then the account
                    // name, then the DrawLine_New subfolder.
                    _drawLineFolder = AppDomain.CurrentDomain.BaseDirectory + @"users\" + UserName +
                                      $"\\{DRAWLINEDATADIR}";

                    // Creating the folder here means callers can write files into the returned
                    // path straight away.
                    if (!Directory.Exists(_drawLineFolder))
                    {
                        Directory.CreateDirectory(_drawLineFolder);
                    }
                }

                return _drawLineFolder;
            }
        }

        /// <summary>
        /// Builds a graphics object from one XML line element and binds it to the chart function.
        /// It then converts the stored XML points into key points on the current data, using the
        /// full time list plus the first visible point's x-position, time and index. Returns null
        /// when CreateGraphicsFromXml yields nothing.
        /// </summary>
        public static GraphicsBase GetDrawLineFromXml(IDrawLineChartFunction func, XmlNode drawlineNode,
            List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            var drawlineItem = CreateGraphicsFromXml(func, drawlineNode);
            if (drawlineItem != null)
            {
                drawlineItem.ChartFunction = func;
                // Candle charts need loaded times to place points. With an empty time list the
                // object is kept but marked CanDraw = false instead of mapping its points.
                if (func.IsCandle())
                {
                    if (allDateTimes.Count > 0)
                    {
                        drawlineItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    }
                    else
                    {
                        drawlineItem.CanDraw = false;
                    }
                }
                else
                {
                    drawlineItem.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                }
            }

            return drawlineItem;
        }
        
        private static Dictionary<string, Func<string, GraphicsBase, int, object>> functions;

        /// <summary>
        /// Lazily built table of attribute handlers keyed by attribute name. Each handler receives
        /// the raw attribute string, the target graphics and the parsed line type ID. ExtendLine
        /// returns an int and the others return a bool, and ReadAttributeNodes casts the result by
        /// key, so changing a return type breaks that cast. The LineType, LineName and IsVisible
        /// entries do nothing and return true, so these attributes count as handled and are not
        /// copied into ExtraProperty.
        /// </summary>
        private static Dictionary<string, Func<string, GraphicsBase, int, object>> Functions =>
            functions ??= new Dictionary<string, Func<string, GraphicsBase, int, object>>()
            {
                { DrawlineConfigNames.CloudId, (nodevalue, graphics, lineType) =>
                    {
                        // An unparsable cloud ID leaves CloudID unchanged and reports false.
                        if (long.TryParse(nodevalue, out var cloudId))
                        {
                            graphics.CloudID = cloudId;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.LineType, (nodevalue, graphics, lineType) => { return true;}},
                { DrawlineConfigNames.LineName, (nodevalue, graphics, lineType) => { return true; }},
                { DrawlineConfigNames.IsVisible, (nodevalue, graphics, lineType) => { return true; }},
                { DrawlineConfigNames.LineThickness, (nodevalue, graphics, lineType) =>
                    {
                        // Thickness is clamped to 1..4 and then truncated to int, e.g. "0.5" gives
                        // 1, "3.7" gives 3 and "9" gives 4. Non-numeric input leaves the current
                        // thickness.
                        if (double.TryParse(nodevalue, out var thickness))
                        {
                            if (thickness < 1) thickness = 1;
                            else if (thickness > 4) thickness = 4;
                            graphics.LineThickness = (int)thickness;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.TextFontFamilyName, (nodevalue, graphics, lineType) =>
                    {
                        // Only text-based graphics take a font family. For any other type the
                        // value is ignored and false is returned.
                        if (graphics is GraphicsTextBase)
                        {
                            graphics.TextFontFamilyName = nodevalue;
                            return true;
                        }

                        return false;
                    }
                },
                {
                    DrawlineConfigNames.IsCrossPeriodLine, (nodevalue, graphics, lineType) =>
                    {
                        // Only the exact value "1" enables cross-period mode. Any other value,
                        // including "true", disables it.
                        if (nodevalue.ToLower() == "1")
                        {
                            graphics.IsCrossPeriodLine = true;
                        }
                        else
                        {
                            graphics.IsCrossPeriodLine = false;
                        }

                        return true;
                    }
                },
                {
                    DrawlineConfigNames.PeriodID, (nodevalue, graphics, lineType) =>
                    {
                        graphics.PeriodID = nodevalue;
                        return true;
                    }
                },
                { DrawlineConfigNames.TextFontBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        // The brush key is accepted only for text graphics and only when the
                        // theme's Brushes lookup finds an entry for it. Otherwise the current
                        // brush stays.
                        if (graphics is GraphicsTextBase && Theme.Brushes[nodevalue] != null)
                        {
                            graphics.TextFontBrushKey = nodevalue;
                            return true;
                        }
                        return false;
                    }
                },
                { DrawlineConfigNames.TextContent, (nodevalue, graphics, lineType) =>
                    {
                        // Empty text is rejected so an existing TextContent is not cleared.
                        if (graphics is GraphicsTextBase && !string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.TextContent = nodevalue;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.TextBold, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is GraphicsTextBase)
                        {
                            // Non-text graphics skip the assignment but still report true, unlike
                            // the border handler below.
                            if (nodevalue.ToLower() == "1") graphics.TextBold = true;
                            else graphics.TextBold = false;
                        }

                        return true;
                    }
                },
                { DrawlineConfigNames.TextUnderline, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.TextUnderline = true;
                        else graphics.TextUnderline = false;
                        return true;
                    }
                },
                { DrawlineConfigNames.TextFontSize, (nodevalue, graphics, lineType) =>
                    {
                        // An unparsable size falls back to 14 instead of keeping the current size.
                        if (double.TryParse(nodevalue, out var size)) graphics.TextFontSize = size;
                        else graphics.TextFontSize = 14;
                        return true;
                    }
                },
                { DrawlineConfigNames.TextBorderVisible, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is GraphicsTextBase)
                        {
                            if (nodevalue.ToLower() == "1") graphics.BorderVisible = true;
                            else graphics.BorderVisible = false;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.TextMaxLength, (nodevalue, graphics, lineType) =>
                    {
                        if (int.TryParse(nodevalue, out var maxLength))
                        {
                            // Zero or negative lengths, and unparsable values, all become -1, the
                            // single value used here for having no maximum.
                            if (maxLength <= 0) maxLength = -1;
                            graphics.TextMaxLength = maxLength;
                        }
                        else graphics.TextMaxLength = -1;

                        return true;
                    }
                },
                { DrawlineConfigNames.IsLocked, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1")
                            graphics.Locked = true;
                        else graphics.Locked = false;

                        return true;
                    }
                },
                { DrawlineConfigNames.LineBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        graphics.LineBrushKey = nodevalue;
                        return true;
                    }
                },
                { DrawlineConfigNames.BackgroundBrushKey, (nodevalue, graphics, lineType) =>
                    {
                        // An empty key hides the background and reports false. ReadAttributeNodes
                        // then also blocks a later BackgroundVisible attribute from turning it
                        // back on.
                        if(string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.BackgroundVisible = false;
                            return false;
                        }
                        // A key missing from the theme's solid brushes reports false without
                        // touching BackgroundBrushKey, and the caller treats that as hiding the
                        // background.
                        if(Theme.SolidColorBrushes[nodevalue] == null)
                            return false;
                        graphics.BackgroundBrushKey = nodevalue;
                        return true;
                    }
                },
                { DrawlineConfigNames.LineOpacity, (nodevalue, graphics, lineType) =>
                    {
                        // An unparsable opacity resets to fully opaque (1).
                        if (double.TryParse(nodevalue, out var opacity)) graphics.LineOpacity = opacity;
                        else graphics.LineOpacity = 1;
                        return true;
                    }
                },
                { DrawlineConfigNames.BackgroundVisible, (nodevalue, graphics, lineType) =>
                    {
                        // Only "0" hides the background, and the false result also makes
                        // ReadAttributeNodes store false. Any other value shows it, but
                        // ReadAttributeNodes still ANDs this with whether the brush key was
                        // accepted.
                        if (nodevalue.ToLower() == "0")
                        {
                            graphics.BackgroundVisible = false;
                            return false;
                        }

                        graphics.BackgroundVisible = true;
                        return true;
                    }
                },
                { DrawlineConfigNames.BackgroundOpacity, (nodevalue, graphics, lineType) =>
                    {
                        if (double.TryParse(nodevalue, out var opacity)) graphics.BackgroundOpacity = opacity;
                        else graphics.BackgroundOpacity = 1;
                        return true;
                    }
                },
                { DrawlineConfigNames.DashLineType, (nodevalue, graphics, lineType) =>
                    {
                        // Unparsable dash types fall back to 0.
                        if (int.TryParse(nodevalue, out var type)) graphics.DashLineType = type;
                        else graphics.DashLineType = 0;
                        return true;
                    }
                },
                { DrawlineConfigNames.IsShowTextMark, (nodevalue, graphics, lineType) =>
                    {
                        if (nodevalue.ToLower() == "1") graphics.IsShowTextMark = true;
                        else graphics.IsShowTextMark = false;
                        return true;
                    }
                },
                { DrawlineConfigNames.FuQuanState, (nodevalue, graphics, lineType) =>
                    {
                        // An empty value keeps the existing FuquanState.
                        if (!string.IsNullOrEmpty(nodevalue))
                            graphics.FuquanState = nodevalue;
                        return true;
                    }
                },
                { DrawlineConfigNames.ArrowType, (nodevalue, graphics, lineType) =>
                    {
                        // Arrow settings apply only to line type IDs 49, 62, 48 and 16. For other
                        // types the value is ignored, yet true is still returned, so
                        // ReadAttributeNodes treats the arrow as set and applies no default.
                        switch (lineType)
                        {
                            case 49:
                            case 62:
                            case 48:
                            case 16:
                                if (int.TryParse(nodevalue, out var type))
                                {
                                    // The chain keeps 1..4 as they are and maps any other integer
                                    // to NoArrow, e.g. 7 becomes 4. A non-integer string leaves
                                    // ArrowType untouched.
                                    if (type == ArrowStart) type = ArrowStart;
                                    else if (type == ArrowEnd) type = ArrowEnd;
                                    else if (type == ArrowStartAndEnd) type = ArrowStartAndEnd;
                                    else if (type == NoArrow) type = NoArrow;
                                    else type = NoArrow;

                                    graphics.ArrowType = type;
                                }

                                break;
                        }

                        return true;
                    }
                },
                { DrawlineConfigNames.ExtendLine, (nodevalue, graphics, lineType) =>
                    {
                        if (int.TryParse(nodevalue, out var type))
                        {
                            // A stored 0 means no explicit extend, so a default is chosen per line
                            // type: 54 and 49 give LeftAndRight (12), 55 gives UpAndDown (3), 48
                            // gives End (64), and all others give NoExtend (32).
                            if (type == 0)
                            {
                                switch (lineType)
                                {
                                    case 54:
                                    case 49:
                                        type = LeftAndRight;
                                        break;
                                    case 55: type = UpAndDown; break;
                                    case 48: type = End; break;
                                    default: type = NoExtend; break;
                                }
                            }

                            // For line type 48 the generic Extend value (16) is rewritten to
                            // LeftAndRight (12). Other types keep 16.
                            if (type == Extend)
                            {
                                switch (lineType)
                                {
                                    case 48:
                                        type = LeftAndRight;
                                        break;
                                }
                            }

                            graphics.ExtendLine = type;
                        }
                        else
                        {
                            // Fallback for a non-integer value, where TryParse has left type at 0.
                            // Types 49 and 48 only change the returned value (12 and 64) and leave
                            // ExtendLine unset. Types 16, 62, 54 and 55 set both the property and
                            // the returned value. Any other type gets ExtendLine = NoExtend but
                            // returns 0.
                            if (lineType == 49) type = LeftAndRight;
                            else if (lineType == 16)
                            {
                                type = NoExtend;
                                graphics.ExtendLine = type;
                            }
                            else if (lineType == 48) type = End;
                            else if (lineType == 62)
                            {
                                type = NoExtend;
                                graphics.ExtendLine = type;
                            }
                            else if (lineType == 54)
                            {
                                type = LeftAndRight;
                                graphics.ExtendLine = type;
                            }
                            else if (lineType == 55)
                            {
                                type = UpAndDown;
                                graphics.ExtendLine = type;
                            }
                            else graphics.ExtendLine = NoExtend;
                        }
                        // The returned value becomes the extendLine out value of
                        // ReadAttributeNodes. CreateGraphicsFromXml reads it again after the key
                        // points are loaded.
                        return type;
                    }
                },
                { DrawlineConfigNames.GraffitiPath, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is GraphicsGraffitiLine graffitiLine)
                        {
                            // The value is parsed as WPF path markup and flattened into line
                            // segments. Malformed markup throws, and the per-attribute catch in
                            // ReadAttributeNodes handles it.
                            graffitiLine.GraffitiPath = System.Windows.Media.Geometry.Parse(nodevalue).GetFlattenedPathGeometry();
                        }

                        return true;
                    }
                },
                { DrawlineConfigNames.OriginXUnitWidth, (nodevalue, graphics, lineType) =>
                    {
                        // A false result here makes ReadAttributeNodes abandon the whole read.
                        // That happens when this attribute appears on a non-graffiti graphics or
                        // its value is not a number.
                        if (graphics is GraphicsGraffitiLine graffitiLine && double.TryParse(nodevalue, out var width))
                        {
                            graffitiLine.OriginXUnitWidth = width;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.OriginYUnitHeight, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is GraphicsGraffitiLine graffitiLine &&
                            double.TryParse(nodevalue, out var height))
                        {
                            graffitiLine.OriginYUnitHeight = height;
                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.InitOverTurnState, (nodevalue, graphics, lineType) =>
                    {
                        if (graphics is GraphicsGraffitiLine graffitiLine)
                        {
                            if (nodevalue.ToLower() == "1")
                            {
                                graffitiLine.InitOverTurnState = true;
                            }
                            else
                            {
                                graffitiLine.InitOverTurnState = false;
                            }

                            return true;
                        }

                        return false;
                    }
                },
                { DrawlineConfigNames.IsNewTypeFib, (nodevalue, graphics, lineType) =>
                    {
                        // Only Fibonacci period lines take this flag. Other types report false,
                        // which ReadAttributeNodes ignores.
                        if (graphics is GraphicsFibPeriodLine graphicsFibPeriod)
                        {
                            if (nodevalue.ToLower() == "1")
                            {
                                graphicsFibPeriod.IsNewTypeFib = true;
                            }
                            else
                            {
                                graphicsFibPeriod.IsNewTypeFib = false;
                            }

                            return true;
                        }

                        return false;
                    }
                },
            };

        /// <summary>
        /// Applies every attribute of a line element to graphicsItem and returns the extend mode to
        /// use. It returns false when either argument is null, when LineType is missing or not an
        /// integer, or when a graffiti origin attribute is rejected. In all of these cases
        /// CreateGraphicsFromXml skips child nodes and visibility setup.
        /// </summary>
        private static bool ReadAttributeNodes(GraphicsBase graphicsItem, XmlAttributeCollection xmlAttribute,
            out int extendLine)
        {
            // The out value starts at NoExtend so every early return leaves it defined.
            extendLine = NoExtend;
            if (graphicsItem == null || xmlAttribute == null) return false;

            // Records that the background brush key was rejected, so a BackgroundVisible attribute
            // read later cannot turn the background on again.
            var isVisible = true;
            var hasExtendLine = false;
            var hasArrowType = false;

            // The line type ID is read before the loop so every handler receives it, whatever the
            // attribute order.
            var ok = int.TryParse(xmlAttribute.GetNamedItem(DrawlineConfigNames.LineType)?.Value, out var lineType);
            if (!ok) return false;

            foreach (var obj in xmlAttribute)
            {
                // Attributes without a value or name are skipped, not passed to handlers.
                if (obj is not XmlNode xmlNode || xmlNode.Value == null) continue;
                var type = xmlNode.Name;
                if(string.IsNullOrEmpty(type)) continue;

                try
                {
                    // Known attribute names go to their handler. Unknown names are kept verbatim
                    // in ExtraProperty.
                    if (Functions.TryGetValue(type, out var func))
                    {
                        var result = func.Invoke(xmlNode.Value, graphicsItem, lineType);
                        if (DrawlineConfigNames.ExtendLine == type)
                        {
                            hasExtendLine = true;
                            // Setting hasExtendLine stops the per-type default below from
                            // overwriting this value on later iterations.
                            extendLine = (int)result;
                        }
                        else if (DrawlineConfigNames.BackgroundBrushKey == type)
                        {
                            if (!(bool)result)
                            {
                                graphicsItem.BackgroundVisible = false;
                                isVisible = false;
                            }
                        }
                        else if (DrawlineConfigNames.BackgroundVisible == type)
                        {
                            // Example: BackgroundVisible "1" after an empty BackgroundBrushKey
                            // gives true && false, so the background stays hidden.
                            graphicsItem.BackgroundVisible = (bool)result && isVisible;
                        }
                        else if (type == DrawlineConfigNames.OriginXUnitWidth ||
                                 type == DrawlineConfigNames.OriginYUnitHeight)
                        {
                            // This return exits from inside the loop, so attributes not yet
                            // visited are never applied.
                            if (!(bool)result) return false;
                        }
                        else if (type == DrawlineConfigNames.ArrowType)
                        {
                            // The handler's result is taken as is. For line types outside 49, 62,
                            // 48 and 16 it is still true, which suppresses the defaults below.
                            hasArrowType = (bool)result;
                        }
                    }
                    else
                    {
                        graphicsItem.ExtraProperty[type] = xmlNode.Value;
                    }

                    // These defaults run after each attribute until an explicit ArrowType has been
                    // seen. Types 49, 48 and 16 default to NoArrow and type 62 defaults to
                    // ArrowEnd. An ArrowType read later overrides them.
                    if (!hasArrowType)
                    {
                        if (lineType == 49 || lineType == 48 || lineType == 16)
                        {
                            graphicsItem.ArrowType = NoArrow;
                        }
                        else if (lineType == 62)
                        {
                            graphicsItem.ArrowType = ArrowEnd;
                        }
                    }

                    // Likewise, the extend default is reapplied after each attribute until an
                    // ExtendLine attribute sets hasExtendLine. For line types without a listed
                    // default, the property itself is reset to 0 and the out value stays NoExtend.
                    if (!hasExtendLine)
                    {
                        if (lineType == 49)
                        {
                            extendLine = LeftAndRight;
                        }
                        else if (lineType == 16)
                        {
                            extendLine = NoExtend;
                        }
                        else if (lineType == 48)
                        {
                            extendLine = End;
                        }
                        else if (lineType == 62)
                        {
                            extendLine = NoExtend;
                        }
                        else if (lineType == 54)
                        {
                            extendLine = LeftAndRight;
                        }
                        else if (lineType == 55)
                        {
                            extendLine = UpAndDown;
                        }
                        else
                        {
                            graphicsItem.ExtendLine = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception in one attribute is reported and logged, and the loop moves on
                    // to the next attribute, so one bad value does not discard the whole line.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo()
                        {
                            WidgetName = nameof(DrawlineCloudStorageManager),
                            Business = nameof(ReadAttributeNodes)
                        }, e);
                    Logger.Info("ReadAttributeNodes error, " + e.Message, true);
                }
            }

            return true;
        }

        /// <summary>
        /// Entry point for one XML line element. It creates the graphics by line type, applies
        /// attributes, reads child nodes for points and scale-line settings, and then settles the
        /// extend mode for two-point lines. Returns null when the element has no attributes, the
        /// line type is unknown, or any step throws.
        /// </summary>
        public static GraphicsBase CreateGraphicsFromXml(IDrawLineChartFunction func, XmlNode lineNode)
        {
            try
            {
                GraphicsBase graphics = null;
                if (lineNode.Attributes == null) return graphics;
                var attributes = lineNode.Attributes;
                var node = attributes.GetNamedItem(DrawlineConfigNames.LineType);
                if (lineNode != null && int.TryParse(node?.Value, out var id))
                {
                    // An ID that HelperFunctions cannot map yields null, which is returned below.
                    graphics = HelperFunctions.CreateGraphicsById(id);
                }

                // When attribute reading fails, the partly filled object is returned as it is
                // rather than null.
                if (graphics == null || !ReadAttributeNodes(graphics, attributes, out var extendLine)) return graphics;
                
                // New objects take the manager's current global visibility state, not a stored
                // value.
                graphics.IsVisible = DrawlineManager.GetInstance().IsVisibleState;
                var childNodes = lineNode?.ChildNodes;
                // Every scale line of a multi-scale graphics starts unchecked, so only the
                // DynamicLineConfig children present in the XML switch lines back on.
                if (graphics is GraphicsMultiScaleLinesBase)
                {
                    graphics.LineConfigs.ForEach(x => x.IsChecked = false);
                }
                
                if (childNodes != null)
                {
                    foreach (var obj in childNodes)
                    {
                        if (obj is not XmlNode childNode) continue;
                        var name = childNode.Name;
                        // A BasePoint child fills XmlBasePoint directly. Unknown attributes on it
                        // are kept in the point's ExtraProperty.
                        if (name == DrawlineConfigNames.BasePoint)
                        {
                            var attributeCollection = childNode.Attributes;
                            if (attributeCollection != null)
                            {
                                var keyPoint = new KeyPointData();
                                foreach (var attribute in attributeCollection)
                                {
                                    if (attribute is not XmlNode attributeNode) continue;
                                    var attributeName = attributeNode.Name;
                                    var attributeValue = attributeNode.Value;
                                    if(attributeName == DrawlineConfigNames.XTime)
                                    {
                                        keyPoint.RealTime = TryParseExactDateTime(attributeValue);
                                    }
                                    else if(attributeName == DrawlineConfigNames.YData)
                                    {
                                        if (double.TryParse(attributeValue, out var price))
                                        {
                                            keyPoint.Price = price;
                                        }
                                    }
                                    else if(attributeName == DrawlineConfigNames.OpenPrice)
                                    {
                                        if (double.TryParse(attributeValue, out var openPrice))
                                        {
                                            keyPoint.OpenPrice = openPrice;
                                        }
                                    }
                                    else if (attributeName == DrawlineConfigNames.FuQuanState)
                                    {
                                        keyPoint.FuquanState = attributeValue;
                                    }
                                    else
                                    {
                                        keyPoint.ExtraProperty[attributeName] = attributeValue;
                                    }
                                }

                                // A later BasePoint, or a KeyPoint marked as base point, replaces
                                // this one, because only one base point is held.
                                graphics.XmlBasePoint = keyPoint;
                            }
                        }
                        else if (name == DrawlineConfigNames.KeyPoint)
                        {
                            // KeyPoint children are added to XmlPointData in document order,
                            // unless IsBasePoint is "1".
                            var isBasePoint = false;
                            var attributeCollection = childNode.Attributes;
                            if (attributeCollection != null)
                            {
                                var keyPoint = new KeyPointData();
                                foreach (var attribute in attributeCollection)
                                {
                                    if (attribute is not XmlNode attributeNode) continue;
                                    var attributeName = attributeNode.Name;
                                    var attributeValue = attributeNode.Value;
                                    if (attributeName == DrawlineConfigNames.IsBasePoint)
                                    {
                                        if (attributeValue?.ToLower() == "1")
                                        {
                                            isBasePoint = true;
                                        }
                                        else
                                        {
                                            isBasePoint = false;
                                        }
                                    }
                                    else if(attributeName == DrawlineConfigNames.Distance)
                                    {
                                        if (int.TryParse(attributeValue, out var distance))
                                        {
                                            keyPoint.Distance = distance;
                                        }
                                    }
                                    else if(attributeName == DrawlineConfigNames.XTime)
                                    {
                                        // An XTime of "0" leaves RealTime unset so that XData can
                                        // supply the time.
                                        if (attributeValue != "0")
                                        {
                                            keyPoint.RealTime = TryParseExactDateTime(attributeValue);
                                        }
                                    }
                                    else if(attributeName == "XData")
                                    {
                                        // XData is used only when XTime is absent, empty or "0",
                                        // whether XTime comes before or after XData in the
                                        // attribute list.
                                        var timeAttribute = attributeCollection.GetNamedItem(DrawlineConfigNames.XTime);
                                        if (timeAttribute == null || string.IsNullOrEmpty(timeAttribute.Value) ||
                                            timeAttribute.Value == "0")
                                        {
                                            var data = (attribute as XmlNode)?.Value;
                                            if (!string.IsNullOrEmpty(data))
                                            {
                                                // Values of 8 or more characters are absolute times:
                                                // digit date strings on candle charts, or integers
                                                // converted by Helpers.from_garvitia_time otherwise.
                                                // Shorter values are bar offsets.
                                                if(data.Length >= 8)
                                                {
                                                    if (func.IsCandle())
                                                    {
                                                        keyPoint.RealTime = TryParseExactDateTime(data);
                                                    }
                                                    else
                                                    {
                                                        if(long.TryParse(data, out var timeValue))
                                                        {
                                                            keyPoint.RealTime = Helpers.from_garvitia_time(timeValue);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // An offset is counted from the first point already
                                                    // in XmlPointData. Example: if that point's time is
                                                    // at index 100 and XData is "3", the point gets the
                                                    // time at index 103 and Distance 3. Without an
                                                    // earlier point the offset is ignored.
                                                    var basePoint = graphics.XmlPointData?.FirstOrDefault();
                                                    if (basePoint != null && int.TryParse(data, out var value))
                                                    {
                                                        var index = func.GetIndexByDatetime(basePoint.RealTime) + value;
                                                        keyPoint.RealTime = func.GetDatetimeByIndex(index);
                                                        keyPoint.Distance = value;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    else if(attributeName == DrawlineConfigNames.YData)
                                    {
                                        if (double.TryParse(attributeValue, out var price))
                                        {
                                            keyPoint.Price = price;
                                        }
                                    }
                                    else if(attributeName == DrawlineConfigNames.OpenPrice)
                                    {
                                        if (double.TryParse(attributeValue, out var openPrice))
                                        {
                                            keyPoint.OpenPrice = openPrice;
                                        }
                                    }
                                    else if (attributeName == DrawlineConfigNames.FuQuanState)
                                    {
                                        keyPoint.FuquanState = attributeValue;
                                    }
                                    else
                                    {
                                        keyPoint.ExtraProperty[attributeName] = attributeValue;
                                    }
                                }

                                // The point is classified only after all its attributes are read,
                                // so IsBasePoint may appear in any position.
                                if (isBasePoint)
                                {
                                    graphics.XmlBasePoint = keyPoint;
                                }
                                else
                                {
                                    graphics.XmlPointData.Add(keyPoint);
                                }
                            }
                        }
                        else if(name == DrawlineConfigNames.DynamicLineConfig &&
                                graphics is GraphicsMultiScaleLinesBase)
                        {
                            // Scale-line settings are handled by SetMultiLineConfig, one child
                            // node per line index.
                            var attributeCollection = childNode.Attributes;
                            SetMultiLineConfig(graphics, attributeCollection);
                        }
                    }
                }

                // Only line types 49, 48, 16 and 62 turn the directional extend flags into Start,
                // End or StartAndEnd. This needs exactly two points. For other types or point
                // counts, ExtendLine keeps whatever the attribute handlers set.
                if (graphics.ID == 49 ||
                    graphics.ID == 48 ||
                    graphics.ID == 16 ||
                    graphics.ID == 62 )
                {
                    if (graphics.XmlPointData.Count == 2)
                    {
                        // For type 48, End passes straight through. For the other three types,
                        // End, NoExtend and UpAndDown match none of the branches and ExtendLine is
                        // left unchanged.
                        if (graphics.ID == 48 && extendLine == End)
                        {
                            graphics.ExtendLine = End;
                        }
                        else if (extendLine == LeftAndRight)
                        {
                            // A stored LeftAndRight becomes StartAndEnd (256), overwriting the 12
                            // the handler may have set.
                            graphics.ExtendLine = StartAndEnd;
                        }
                        else if (extendLine == Left)
                        {
                            // Left is resolved against the points' Distance order. Example:
                            // distances 0 and 5 give Start, and 5 and 2 give End.
                            if (graphics.XmlPointData[0].Distance < graphics.XmlPointData[1].Distance)
                            {
                                graphics.ExtendLine = Start;
                            }
                            else if (graphics.XmlPointData[0].Distance > graphics.XmlPointData[1].Distance)
                            {
                                graphics.ExtendLine = End;
                            }
                            else
                            {
                                // Equal distances fall back to Start for Left. The Right branch
                                // below falls back to End.
                                graphics.ExtendLine = Start;
                            }
                        }
                        else if (extendLine == Right)
                        {
                            // Right is the mirror of Left: distances 0 and 5 give End, and 5 and 2
                            // give Start.
                            if (graphics.XmlPointData[0].Distance < graphics.XmlPointData[1].Distance)
                            {
                                graphics.ExtendLine = End;
                            }
                            else if (graphics.XmlPointData[0].Distance > graphics.XmlPointData[1].Distance)
                            {
                                graphics.ExtendLine = Start;
                            }
                            else
                            {
                                graphics.ExtendLine = End;
                            }
                        }
                    }
                }

                return graphics;
            }
            catch (Exception e)
            {
                // Any exception while building the object is logged and reported to APM, and null
                // is returned, so callers treat the line as unreadable.
                Logger.Error($"读取画线xml节点出错，{e.ToString()}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(DrawlineCloudStorageManager),
                        Business = nameof(CreateGraphicsFromXml)
                    }, e);
                return null;
            }
        }

        /// <summary>
        /// 设置多刻度线
        /// </summary>
        /// <param name="graphicsMulti">基类</param>
        /// <param name="scaleLineAttributes">配置</param>
        public static void SetMultiLineConfig(GraphicsBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            // Without attributes or a parsable DynamicLineIndex nothing changes. An index for
            // which GetLineConfig returns null is ignored too.
            if (scaleLineAttributes == null) return;
            var node = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            if (node != null && int.TryParse(node.Value, out var index))
            {
                var lineConfig = graphicsMulti.GetLineConfig(index);
                if (lineConfig != null)
                {
                    var hasBrushKey = false;
                    foreach (var obj in scaleLineAttributes)
                    {
                        if (obj is not XmlNode attribute) continue;
                        var attributeName = attribute.Name;
                        // Missing values become empty strings, so the empty brush-key check below
                        // also covers null.
                        var attributeValue = attribute.Value ?? "";
                        if (attributeName == DrawlineConfigNames.DynamicLineScale)
                        {
                            if (double.TryParse(attributeValue, out var scale))
                            {
                                lineConfig.Scale = scale;
                            }
                        }
                        else if (attributeName == DrawlineConfigNames.DynamicLineIndex)
                        {
                        }
                        else if (attributeName == DrawlineConfigNames.DynamicLineIsChecked)
                        {
                            if (attributeValue?.ToLower() == "1")
                            {
                                lineConfig.IsChecked = true;
                            }
                            else
                            {
                                lineConfig.IsChecked = false;
                            }
                        }
                        else if (attributeName == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                        {
                            // An empty brush key makes that scale line's fill fully transparent.
                            if (string.IsNullOrEmpty(attributeValue))
                            {
                                lineConfig.Opacity = 0;
                            }
                            else
                            {
                                hasBrushKey = true;
                                lineConfig.Brushkey = attributeValue;
                            }
                        }
                        else if (attributeName == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                        {
                            // The opacity is used only if a non-empty brush key appeared earlier
                            // in the same element. If the opacity attribute comes first, or the
                            // key is missing, opacity is forced to 0, and a brush key read later
                            // does not restore it.
                            if (hasBrushKey)
                            {
                                if (double.TryParse(attributeValue, out var opacity))
                                {
                                    lineConfig.Opacity = opacity;
                                }
                            }
                            else
                            {
                                lineConfig.Opacity = 0;
                            }
                        }
                        else
                        {
                            // Unrecognised attributes are kept in the line config's ExtraProperty.
                            lineConfig.ExtraProperty[attributeName] = attributeValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the compact digit timestamps used in the XML with the invariant culture, choosing
        /// the format by string length. Returns default(DateTime) on null, empty or unparsable
        /// input instead of throwing.
        /// </summary>
        public static DateTime TryParseExactDateTime(string time)
        {
            var dt = new DateTime();
            try
            {
                if (string.IsNullOrEmpty(time)) return dt;
                // Exactly 8 characters are read as yyyyMMdd.
                if (time.Length == 8)
                {
                    var format = "yyyyMMdd";
                    if (DateTime.TryParseExact(time, format, CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (time.Length > 8 && time.Length < 13)
                {
                    // 9 to 12 characters use yyyyMMddHHmm, which matches only 12 digits. For
                    // example, a 10-character value fails and yields the default.
                    var format = "yyyyMMddHHmm";
                    if (DateTime.TryParseExact(time, format, CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (time.Length > 12)
                {
                    // 13 or more characters use yyyyMMddHHmmss, which matches only 14 digits, so a
                    // 13-character value also yields the default.
                    var format = "yyyyMMddHHmmss";
                    if (DateTime.TryParseExact(time, format, CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out dt))
                    {
                        return dt;
                    }
                }
                else if (DateTime.TryParse(time, out dt))
                {
                    // Only 1 to 7 character strings reach this culture-dependent fallback parse.
                    return dt;
                }
            }
            catch
            {
                // No exception leaves this method. A failure resets the result to the default
                // value.
                dt = new DateTime();
            }

            // A failed TryParseExact sets dt to default, so every failing path returns
            // DateTime.MinValue.
            return dt;
        }
    }
}
