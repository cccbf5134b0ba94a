/*
 * Rebuilds saved chart drawings from XML attribute and child-node data and holds the constants and
 * period helpers used around them. GetDrawLineFromXml calls CreateGraphicsFromXml. That method
 * creates a graphics object from the line-type attribute, fills its properties through
 * ReadAttributeNodes and the Functions handler table, and reads base points, key points and
 * scale-line configs from child nodes. It then turns the left/right extend flags into start/end
 * flags before the caller converts the stored points. Static state is shared by all callers: the
 * cached per-account folder path and the lazily built handler table. The remaining methods are
 * independent helpers for dates, period visibility and period arithmetic.
 */
using ToolSet = Weldalio.Measurablity.ToolSet;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Models;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using Weldalio.Util;
using System.IO;
using Weldalio.Core;
using ChartShowConfig = Weldalio.Sdk.ChartShowConfig;

namespace Weldalio.DrawLineLib.Util
{
    /// <summary>
    /// Every member is static, so the folder cache and the handler table below are shared
    /// process-wide by all callers.
    /// </summary>
    public static class DrawLineCommon
    {
        /// <summary>
        /// DrawLineFolder appends its own literal with the same text rather than this constant, so
        /// changing only this value does not move the folder that is used.
        /// </summary>
        public const string DRAWLINEDATADIR = "DrawLine_New";
        public const string UNLOCKDRAWLINETIP = "请先解锁画线";
        public const string GRAFFILINEUNABLECROSS = "自由画线不支持跨周期!";

        /// <summary>
        /// Extend flags fall into two groups. StartAndEnd (256), Start (128), End (64), NoExtend
        /// (32) and Extend (16) are single high bits. Left (8), Right (4), Up (2) and Down (1) are
        /// low bits that combine into LeftAndRight (12) and UpAndDown (3). The ExtendLine handler
        /// produces values from both groups, and CreateGraphicsFromXml turns Left, Right and
        /// LeftAndRight into Start, End or StartAndEnd.
        /// </summary>
        public const int StartAndEnd = 0x100; //代表起点和终点
        public const int Start = 0x80;//代表起点
        public const int End = 0x40;//代表终点
        public const int NoExtend = 0x20;//代表无
        public const int Extend = 0x10;//代表延长线
        /// <summary>
        /// Const declarations may refer to constants declared later, so this evaluates as 8 | 4 =
        /// 12 regardless of order.
        /// </summary>
        public const int LeftAndRight = (Left | Right);//代表左右
        public const int Left = 8;//代表左
        public const int Right = 4;//代表右
        public const int UpAndDown = (Up | Down);//代表上下
        public const int Up = 2;//代表上
        public const int Down = 1;//代表下
        /// <summary>
        /// Arrow values are plain codes 1 to 4 rather than tested bits. The ArrowType handler keeps
        /// 1 to 4 as read and turns any other integer into NoArrow (4).
        /// </summary>
        public const int ArrowStart = 1;
        public const int ArrowEnd = 2;
        public const int ArrowStartAndEnd = 3;
        public const int NoArrow = 4;//代表无箭头

        /// <summary>
        /// Cache for DrawLineFolder: the built path and the account it was built for, compared on
        /// every read to detect an account switch.
        /// </summary>
        static string _drawLineFolder = null;
        static string _drawLineFolderUser = null;
        public static string UserName
        {
            get
            {
                // Null when AccountStorage is null or holds no account. DrawLineFolder then builds
                // the path with an empty user segment.
                return DrawLineControler.Current.AccountStorage?.Account;
            }

        }
        public static string DrawLineFolder
        {
            get
            {
                // The path is cached for the current account and rebuilt when the account
                // changes. If the account is null, the path contains an empty user
                // segment.
                string userName = UserName;
                if (string.IsNullOrEmpty(_drawLineFolder) || _drawLineFolderUser != userName)
                {
                    _drawLineFolderUser = userName;
                    // For account "abc" this yields BaseDirectory followed by
                    // users\abc\DrawLine_New, joined by plain string concatenation without
                    // Path.Combine.
                    _drawLineFolder = AppDomain.CurrentDomain.BaseDirectory + "users\\" + userName + @"\DrawLine_New";
                    // The existence check runs only when the path is rebuilt. A folder removed
                    // after caching is not recreated until the account changes.
                    if (!Directory.Exists(_drawLineFolder))
                    {
                        Directory.CreateDirectory(_drawLineFolder);
                    }
                }
                return _drawLineFolder;
            }
        }

        /// <summary>
        /// Creates the drawing through CreateGraphicsFromXml and then converts its XML-read points
        /// with XmlPointToKeyPoint. The date list, first x position, first time and first index are
        /// passed through to that conversion unchanged. Returns null when creation fails.
        /// </summary>
        public static GraphicsBase GetDrawLineFromXml(IDrawLineChartFunction func, XmlNode drawlineNode,
            List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            GraphicsBase graphics = CreateGraphicsFromXml(func, drawlineNode);
            if (graphics != null)
            {
                graphics.ChartFunction = func;
                // On candle charts an empty date list cannot place points, so the drawing is kept
                // but marked CanDraw false and its points stay as read. On other charts the
                // conversion runs even when the list is empty.
                if (func.IsCandle())
                {
                    if (allDateTimes.Count > 0)
                    {
                        graphics.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    }
                    else
                    {
                        graphics.CanDraw = false;
                    }
                }
                else
                {
                    graphics.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                }
            }
            return graphics;
        }

        /// <summary>
        /// Backing field for Functions. It is built on the first read of Functions and reused
        /// afterwards.
        /// </summary>
        private static Dictionary<string, Func<string, GraphicsBase, int, object>> functions;
        /// <summary>
        /// Maps an XML attribute name to a handler taking (attribute value, graphics, line type
        /// id). Most handlers return a bool meaning "value applied"; the ExtendLine handler returns
        /// the int flag it chose. ReadAttributeNodes looks at the result only for ExtendLine,
        /// BackgroundBrushKey, BackgroundVisible, OriginXUnitWidth, OriginYUnitHeight and
        /// ArrowType. Dictionary.Add throws if two DrawlineConfigNames constants share a name,
        /// which would fail the first access.
        /// </summary>
        private static Dictionary<string, Func<string, GraphicsBase, int, object>> Functions
        {
            get
            {
                if (functions == null)
                {
                    functions = new Dictionary<string, Func<string, GraphicsBase, int, object>>();

                    functions.Add(DrawlineConfigNames.CloudId,
                        (nodevalue, graphics, lineType) =>
                        {
                            // An unparseable cloud id leaves CloudID unchanged and returns false.
                            // ReadAttributeNodes ignores that result.
                            if (long.TryParse(nodevalue, out long resu))
                            {
                                graphics.CloudID = resu;
                                return true;
                            }
                            return false;
                        });
                    // These names are accepted without changing the graphics, so they are not
                    // copied into ExtraProperty. The line type is read directly by
                    // ReadAttributeNodes, and visibility is overwritten later in
                    // CreateGraphicsFromXml.
                    functions.Add(DrawlineConfigNames.LineType, ReturnTrue);
                    functions.Add(DrawlineConfigNames.LineName, ReturnTrue);
                    functions.Add(DrawlineConfigNames.IsVisible, ReturnTrue);
                    functions.Add(DrawlineConfigNames.LineThickness, (nodevalue, graphics, lineType) =>
                            {
                                if (Double.TryParse(nodevalue, out double r))
                                {
                                    // Clamps to 1..4 and then truncates, e.g. "0.5" gives 1, "2.7"
                                    // gives 2 and "9" gives 4. An unparseable value leaves
                                    // LineThickness unchanged.
                                    if (r < 1)
                                    {
                                        r = 1;
                                    }
                                    else
                                    {
                                        if (r > 4)
                                        {
                                            r = 4;
                                        }
                                    }
                                    graphics.LineThickness = (int)r;
                                    return true;
                                }
                                return false;
                            });

                    functions.Add(DrawlineConfigNames.TextFontFamilyName, (nodevalue, graphics, lineType) =>
                        {
                            // Applies only to text-capable graphics. For other graphics the value
                            // is dropped and false is returned.
                            if (graphics is IGraphicsTextBase)
                            {
                                graphics.TextFontFamilyName = nodevalue;
                                return true;
                            }
                            return false;
                        });
                    functions.Add(DrawlineConfigNames.IsCrossPeriodLine, (nodevalue, graphics, lineType) => 
                        {
                            // Only the exact string "1" means true. Values such as "true" or "yes"
                            // turn cross-period mode off.
                            graphics.IsCrossPeriodLine = nodevalue.ToLower() == "1";
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.PeriodID, (nodevalue, graphics, lineType) =>
                        {
                            graphics.PeriodID = nodevalue;
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.TextFontBrushKey, (nodevalue, graphics, lineType) =>
                        {
                            if (graphics is IGraphicsTextBase)
                            {
                                graphics.TextFontBrushKey = nodevalue;
                                return true;
                            }
                            return false;
                        });
                    functions.Add(DrawlineConfigNames.TextContent, (nodevalue, graphics, lineType) =>
                        {
                            if (graphics is IGraphicsTextBase)
                            {
                                graphics.TextContent = nodevalue;
                                return true;
                            }
                            return false;
                        });

                    functions.Add(DrawlineConfigNames.TextBold, (nodevalue, graphics, lineType) =>
                        {
                            // Unlike the other text handlers, this one returns true even when the
                            // graphics is not text-capable and nothing was set.
                            if (graphics is IGraphicsTextBase)
                            {
                                graphics.TextBold = nodevalue.ToLower() == "1";
                            }
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.TextUnderline, (nodevalue, graphics, lineType) =>
                        {
                            // Set on every graphics type, not only on text-capable ones.
                            graphics.TextUnderline = nodevalue.ToLower() == "1";
                            return true;
                        });

                    functions.Add(DrawlineConfigNames.TextFontSize, (nodevalue, graphics, lineType) =>
                        {
                            // An unparseable size falls back to 14 instead of keeping the current
                            // value.
                            graphics.TextFontSize = Double.TryParse(nodevalue, out double r) ? r : 14;
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.TextBorderVisible, (nodevalue, graphics, lineType) =>
                        {
                            if (graphics is IGraphicsTextBase)
                            {
                                graphics.BorderVisible = (nodevalue.ToLower() == "1");
                                return true;
                            }
                            return false;
                        });
                    functions.Add(DrawlineConfigNames.TextMaxLength, (nodevalue, graphics, lineType) =>
                        {
                            if (int.TryParse(nodevalue, out int r))
                            {
                                // Zero, negative and unparseable lengths all become -1, e.g. "0",
                                // "-3" and "abc" all give -1, while "20" stays 20.
                                if (r <= 0)
                                    r = -1;
                                graphics.TextMaxLength = r;
                            }
                            else
                            {
                                graphics.TextMaxLength = -1;
                            }
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.IsLocked, (nodevalue, graphics, lineType) =>
                        {
                            graphics.Locked = (nodevalue.ToLower() == "1");
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.LineBrushKey, (nodevalue, graphics, lineType) =>
                        {
                            graphics.LineBrushKey = nodevalue;
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.BackgroundBrushKey, (nodevalue, graphics, lineType) =>
                        {
                            // An empty brush key hides the background and returns false.
                            // ReadAttributeNodes remembers this, so a BackgroundVisible attribute
                            // anywhere in the node cannot turn the background back on.
                            if (string.IsNullOrEmpty(nodevalue))
                            {
                                graphics.BackgroundVisible = false;
                                return false;
                            }
                            else
                            {
                                graphics.BackgroundBrushKey = nodevalue;
                            }
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.LineOpacity, (nodevalue, graphics, lineType) =>
                        {
                            // Both opacity handlers default to 1 when the value does not parse,
                            // and they do not clamp the parsed number.
                            graphics.LineOpacity = Double.TryParse(nodevalue, out double r) ? r : 1;
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.BackgroundVisible, (nodevalue, graphics, lineType) =>
                        {
                            // Only "0" hides the background; any other value, including an empty
                            // one, shows it. The bool returned is combined with the brush-key
                            // result in ReadAttributeNodes.
                            if (nodevalue.ToLower() == "0")
                            {
                                graphics.BackgroundVisible = false;
                                return false;
                            }
                            else
                            {
                                graphics.BackgroundVisible = true;
                            }
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.BackgroundOpacity, (nodevalue, graphics, lineType) =>
                        {
                            graphics.BackgroundOpacity = Double.TryParse(nodevalue, out double r) ? r : 1;
                            return true;
                        });
                    functions.Add(DrawlineConfigNames.DashLineType, (nodevalue, graphics, lineType) =>
                        {
                            // An unparseable dash type falls back to 0.
                            graphics.DashLineType = Int32.TryParse(nodevalue, out int r) ? r : 0;
                            return true;
                        });

                    functions.Add(DrawlineConfigNames.IsShowTextMark, (nodevalue, graphics, lineType) =>
                       {
                           graphics.IsShowTextMark = (nodevalue.ToLower() == "1" ? true : false);
                           return true;
                       });

                    functions.Add(DrawlineConfigNames.FuQuanState, (nodevalue, graphics, lineType) =>
                    {
                        // An empty value keeps whatever FuquanState the graphics already had.
                        if (!string.IsNullOrEmpty(nodevalue))
                        {
                            graphics.FuquanState = nodevalue;
                        }
                        return true;
                    });

                    functions.Add(DrawlineConfigNames.ArrowType, (nodevalue, graphics, lineType) =>
                    {
                        // Applied only to vertical, ray, horizontal-ray and horizontal lines. The
                        // handler returns true in every case, even for other types or unparseable
                        // values, so ReadAttributeNodes treats the arrow as set and skips its
                        // default arrow.
                        if (lineType == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE ||
                            lineType == (int)WeldalioDrawLineType.DLTYPE_RAYLINE ||
                            lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE ||
                            lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE)
                        {
                            if (Int32.TryParse(nodevalue, out int r))
                            {
                                if (r == 0x01)
                                {
                                    r = 0x01;
                                }
                                else if (r == 0x02)
                                {
                                    r = 0x02;
                                }
                                else if (r == 0x03)
                                {
                                    r = 0x03;
                                }
                                else if (r == 0x04)
                                {
                                    r = 0x04;
                                }
                                else
                                {
                                    r = 0x04;
                                }
                                graphics.ArrowType = r;
                            }
                        }
                        return true;
                    });


                    functions.Add(DrawlineConfigNames.ExtendLine, (nodevalue, graphics, lineType) =>
                        {
                            // A parsed 0 asks for the type's default. Vertical and trend lines get
                            // LeftAndRight (12), price channels get UpAndDown (3), horizontal rays
                            // get End (64) and all others get NoExtend (32). On a horizontal ray a
                            // parsed Extend (16) becomes LeftAndRight. Every other parsed value is
                            // stored as is.
                            if (Int32.TryParse(nodevalue, out int r))
                            {
                                if (r == 0)
                                {
                                    if (lineType == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE)
                                    {
                                        r = LeftAndRight;
                                    }
                                    else if (lineType == (int)WeldalioDrawLineType.DLTYPE_TRENDLINE)
                                    {
                                        r = LeftAndRight;
                                    }
                                    else if (lineType == (int)WeldalioDrawLineType.DLTYPE_PRICECHANNELLINE)
                                    {
                                        r = UpAndDown;
                                    }
                                    else if (lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE)
                                    {
                                        r = End;
                                    }
                                    else
                                    {
                                        r = NoExtend;
                                    }
                                }
                                else if (r == Extend && lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE)
                                {
                                    r = LeftAndRight;
                                }
                                graphics.ExtendLine = r;
                            }
                            else
                            {
                                if (lineType == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE)
                                {
                                    r = LeftAndRight;
                                }
                                else if (lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE)
                                {
                                    r = NoExtend;
                                    graphics.ExtendLine = r;
                                }
                                else if (lineType == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE)
                                {
                                    r = End;
                                }
                                else if (lineType == (int)WeldalioDrawLineType.DLTYPE_RAYLINE)
                                {
                                    r = NoExtend;
                                    graphics.ExtendLine = r;
                                }
                                else if (lineType == (int)WeldalioDrawLineType.DLTYPE_TRENDLINE)
                                {
                                    r = LeftAndRight;
                                    graphics.ExtendLine = r;
                                }
                                else if (lineType == (int)WeldalioDrawLineType.DLTYPE_PRICECHANNELLINE)
                                {
                                    r = UpAndDown;
                                    graphics.ExtendLine = r;
                                }
                                else
                                {
                                    graphics.ExtendLine = NoExtend;
                                }
                            }
                            // The returned flag becomes ReadAttributeNodes' extendLine output,
                            // which CreateGraphicsFromXml later maps onto Start or End for
                            // two-point lines.
                            return r;
                        });

                    functions.Add(DrawlineConfigNames.GraffitiPath, (nodevalue, graphics, lineType) =>
                        {
                            var gLine = graphics as GraphicsGraffitiLine;
                            if(gLine != null)
                            {
                                // The value is parsed as path markup and flattened into line
                                // segments. A parse exception propagates to the per-attribute
                                // catch in ReadAttributeNodes, which logs it and moves on to the
                                // next attribute.
                                gLine.GraffitiPath = Geometry.Parse(nodevalue).GetFlattenedPathGeometry();
                            }
                            return true;
                        });

                    functions.Add(DrawlineConfigNames.OriginXUnitWidth, (nodevalue, graphics, lineType) =>
                    {
                        var gLine = graphics as GraphicsGraffitiLine;
                        // Returns false when the graphics is not a graffiti line or the number
                        // does not parse. ReadAttributeNodes then returns false, so
                        // CreateGraphicsFromXml skips the child nodes of such a drawing.
                        if(gLine != null && Double.TryParse(nodevalue, out double r))
                        {
                            gLine.OriginXUnitWidth = r;
                            return true;
                        }
                        return false;
                    });

                    functions.Add(DrawlineConfigNames.OriginYUnitHeight, (nodevalue, graphics, lineType) =>
                    {
                        var gLine = graphics as GraphicsGraffitiLine;
                        if (gLine != null && Double.TryParse(nodevalue, out double r))
                        {
                            gLine.OriginYUnitHeight = r;
                            return true;
                        }
                        return false;
                    });

                    functions.Add(DrawlineConfigNames.InitOverTurnState, (nodevalue, graphics, lineType) =>
                    {
                        var gLine = graphics as GraphicsGraffitiLine;
                        // Only "1" sets the flipped initial state, and only for graffiti lines.
                        // For other types false is returned, which ReadAttributeNodes ignores.
                        if (gLine != null)
                        {
                            gLine.InitOverTurnState = (nodevalue.ToLower() == "1");
                            return true;
                        }
                        return false;
                    });

                    functions.Add(DrawlineConfigNames.IsNewTypeFib, (nodevalue, graphics, lineType) =>
                       {
                           // Marks Fibonacci period lines that use the newer layout. For any other
                           // graphics type it returns false without effect.
                           var fibLine = graphics as GraphicsFibPeriodLine;
                           if (fibLine != null)
                           {
                               fibLine.IsNewTypeFib = (nodevalue.ToLower() == "1");
                               return true;
                           }
                           return false;
                       });

                }

                return functions;

            }
        }

        /// <summary>
        /// Applies every attribute of a line node to graphicsItem and reports the extend flag for
        /// CreateGraphicsFromXml. It returns false only for a null argument, a missing or
        /// non-integer LineType attribute, or an OriginXUnitWidth/OriginYUnitHeight handler that
        /// failed. In those cases extendLine is NoExtend or whatever was computed up to the
        /// failure.
        /// </summary>
        static bool ReadAttributeNodes(GraphicsBase graphicsItem, XmlAttributeCollection xmlAttribute, out int extendLine)
        {
            extendLine = NoExtend;
            if (graphicsItem == null || xmlAttribute == null)
                return false;
            bool backgroundVisiable = true;
            bool isSetExtendLine = false;
            bool isSetArrowType = false;
            int lineID;
            // The line type id is read up front because several handlers and the default rules
            // below depend on it, whatever position the LineType attribute has in the node.
            if (!int.TryParse(xmlAttribute.GetNamedItem(DrawlineConfigNames.LineType)?.Value, out lineID))
                return false;
            // Attributes are visited in document order, so order-sensitive results, such as the
            // background flags, depend on where each attribute appears.
            foreach (XmlNode xmlNodeValue in xmlAttribute)
            {
                XmlNode xmlNode = xmlNodeValue as XmlNode;
                // An attribute with a null value is skipped before the default arrow and extend
                // rules run, so it contributes nothing.
                if (xmlNode == null || xmlNode.Value == null)
                    continue;
                var attribute = xmlNode.Name;
                if (!string.IsNullOrEmpty(attribute))
                {
                    try
                    {
                        if (Functions.TryGetValue(attribute, out var func))
                        {
                            // The handler's return is cast to int for ExtendLine and to bool for
                            // the other checked names. A handler that returned another type would
                            // throw here and be logged by the catch.
                            var r = func.Invoke(xmlNode.Value, graphicsItem, lineID);
                            if (DrawlineConfigNames.ExtendLine == attribute)
                            {
                                isSetExtendLine = true;
                                extendLine = (int)r;
                            }
                            else if (DrawlineConfigNames.BackgroundBrushKey == attribute)
                            {
                                // Records the hidden background in backgroundVisiable, so a later
                                // BackgroundVisible attribute cannot turn it back on.
                                if (!(bool)r)
                                {
                                    graphicsItem.BackgroundVisible = false;
                                    backgroundVisiable = false;
                                }
                            }
                            else if (DrawlineConfigNames.BackgroundVisible == attribute)
                            {
                                // For example, an empty BackgroundBrushKey read first followed by
                                // BackgroundVisible "1" still gives false here. If
                                // BackgroundVisible comes first, the later empty brush key sets
                                // false itself.
                                graphicsItem.BackgroundVisible = (bool)r && backgroundVisiable;
                            }
                            else if (attribute == DrawlineConfigNames.OriginXUnitWidth
                            || attribute == DrawlineConfigNames.OriginYUnitHeight)
                            {
                                // Stops reading at once. Attributes after this one are never
                                // applied.
                                if (!(bool)r)
                                    return false;
                            }
                            else if (attribute == DrawlineConfigNames.ArrowType)
                            {
                                isSetArrowType = (bool)r;
                            }
                        }
                        else
                        {
                            // Names without a handler are kept verbatim in ExtraProperty under the
                            // attribute name.
                            graphicsItem.ExtraProperty[attribute] = xmlNode.Value;
                        }

                        // The default arrow is reapplied after each attribute until an ArrowType
                        // attribute is handled. If ArrowType appears later, its handler overwrites
                        // the default, so the outcome does not depend on its position. Vertical,
                        // horizontal-ray and horizontal lines default to NoArrow (4); ray lines
                        // default to ArrowEnd (2).
                        if (!isSetArrowType)
                        {
                            if (lineID == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE ||
                                lineID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE ||
                                lineID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE)
                            {
                                graphicsItem.ArrowType = NoArrow;
                            }
                            if (lineID == (int)WeldalioDrawLineType.DLTYPE_RAYLINE)
                            {
                                graphicsItem.ArrowType = ArrowEnd;
                            }
                        }

                        // The same pattern holds for the extend flag: these per-type defaults only
                        // fill the output until an ExtendLine attribute is handled, and that
                        // handler's returned value then replaces them.
                        if (!isSetExtendLine)
                        {
                            if (lineID == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE)
                            {
                                extendLine = LeftAndRight;
                            }
                            else if (lineID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE)
                            {
                                extendLine = NoExtend;
                            }
                            else if (lineID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE)
                            {
                                extendLine = End;
                            }
                            else if (lineID == (int)WeldalioDrawLineType.DLTYPE_RAYLINE)
                            {
                                extendLine = NoExtend;
                            }
                            else if(lineID == (int)WeldalioDrawLineType.DLTYPE_TRENDLINE)
                            {
                                extendLine = LeftAndRight;
                            }
                            else if(lineID == (int)WeldalioDrawLineType.DLTYPE_PRICECHANNELLINE)
                            {
                                extendLine = UpAndDown;
                            }
                            else
                            {
                                // For types without a default, the graphics' own ExtendLine is set
                                // to 0, while the extendLine output stays NoExtend (32) from the
                                // start of the method.
                                graphicsItem.ExtendLine = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The try wraps one attribute at a time, so a failing attribute is logged
                        // and the loop continues with the rest.
                        ToolSet.Current.Logger?.Error("ReadAttributeNodes error, " + ex.Message);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one graphics object from a line node, or returns null when the node has no
        /// attributes, the type id is missing or unknown, or any exception occurs. When
        /// ReadAttributeNodes returns false, the created object is still returned, but its
        /// visibility, points and scale-line configs are not read.
        /// </summary>
        public static GraphicsBase CreateGraphicsFromXml(IDrawLineChartFunction func, XmlNode lineNode)
        {
            try
            {
                // A time value of "0" marks a key point without a stored time. For such points the
                // XData attribute supplies the position instead.
                const string NoNextLine = "0";
                GraphicsBase graphics = null;
                int nodeTypeId;
                // Attributes is null for non-element nodes. A null lineNode throws here, lands in
                // the catch below and yields null.
                if (lineNode.Attributes == null)
                {
                    return graphics;
                }
                var atts = lineNode.Attributes;
                XmlNode lineType = atts.GetNamedItem(DrawlineConfigNames.LineType);
                if (lineNode != null && int.TryParse(lineType?.Value, out nodeTypeId))
                {
                    graphics = HelperFunctions.CreateGraphicsById(nodeTypeId);
                }

                if ((graphics != null) &&
                    ReadAttributeNodes(graphics, atts, out int extendLine))
                {
                    // Visibility comes from the manager's global state, replacing anything read
                    // from the node's IsVisible attribute.
                    graphics.IsVisible = DrawlineManager.GetInstance().IsVisibleState;

                    XmlNodeList xmlChildNode = lineNode != null ? lineNode.ChildNodes : null;
                    // Every scale line is unchecked first, so only configs whose DynamicLineConfig
                    // node says IsChecked "1" end up checked after loading.
                    if (graphics is GraphicsMultiScaleLinesBase)
                    {
                        graphics.LineConfigs.ForEach(x =>
                        {
                            x.IsChecked = false;
                        });
                    }
                    if (xmlChildNode != null)
                    {
                        foreach (XmlNode childNodeObj in xmlChildNode)
                        {
                            XmlNode childNode = childNodeObj as XmlNode;
                            if (childNode == null)
                                continue;
                            var cnName = childNode.Name;
                            // Fills a KeyPointData from the node's attributes. Unrecognised
                            // attribute names go into its ExtraProperty. If several BasePoint
                            // nodes exist, the last one wins.
                            if (cnName == DrawlineConfigNames.BasePoint)
                            {
                                XmlAttributeCollection attNodes = childNode.Attributes;
                                if (attNodes != null)
                                {
                                    KeyPointData dpData = new KeyPointData();
                                    foreach (XmlNode attObj in attNodes)
                                    {
                                        XmlNode attNode = attObj as XmlNode;
                                        if (attNode == null)
                                            continue;
                                        var attName = attNode.Name;
                                        string attValue = attNode.Value;
                                        if (attName == DrawlineConfigNames.XTime)
                                        {
                                            // An unparseable time yields a default DateTime rather
                                            // than an error; see TryParseExactDateTime.
                                            dpData.RealTime = TryParseExactDateTime(attValue);
                                        }
                                        else if (attName == DrawlineConfigNames.YData)
                                        {
                                            //点节点
                                            if (double.TryParse(attValue, out double yDataValue))
                                            {
                                                dpData.Price = yDataValue;
                                            }
                                        }
                                        else if (attName == DrawlineConfigNames.OpenPrice)
                                        {
                                            if (double.TryParse(attValue, out double openPrice))
                                            {
                                                dpData.OpenPrice = openPrice;
                                            }
                                        }
                                        else if (attName == DrawlineConfigNames.FuQuanState)
                                        {
                                            dpData.FuquanState = attValue;
                                        }
                                        else
                                        {
                                            dpData.ExtraProperty[attName] = attValue;
                                        }
                                    }
                                    graphics.XmlBasePoint = dpData;
                                }
                            }
                            else if (cnName == DrawlineConfigNames.KeyPoint)
                            {
                                // A KeyPoint node with IsBasePoint "1" replaces the base point.
                                // Otherwise the point is appended to XmlPointData, so points keep
                                // the order in which they appear in the document.
                                bool isBasePoint = false;
                                XmlAttributeCollection attNodes = childNode.Attributes;
                                if (attNodes != null)
                                {
                                    KeyPointData keyPoint = new KeyPointData();
                                    foreach (XmlNode attObj in attNodes)
                                    {
                                        XmlNode attNode = attObj as XmlNode;
                                        if (attNode == null)
                                            continue;
                                        var attName = attNode.Name;
                                        string attValue = attNode.Value;
                                        if (attName == DrawlineConfigNames.IsBasePoint)
                                        {
                                            isBasePoint = attValue?.ToLower() == "1";
                                        }                                     
                                        else if(attName == DrawlineConfigNames.Distance)
                                        {
                                            if(int.TryParse(attValue, out int distance))
                                            {
                                                keyPoint.Distance = distance;
                                            }
                                        }
                                        else if (attName == DrawlineConfigNames.XTime)
                                        {
                                            // A "0" time is skipped so that RealTime stays unset
                                            // and the XData branch can fill it.
                                            if (attValue != NoNextLine)
                                            {
                                                keyPoint.RealTime = TryParseExactDateTime(attValue);
                                            }
                                        }
                                        //如果没有XTime属性，试着读取XData数据
                                        else if (attName == "XData")
                                        {
                                            // XTime is looked up by name rather than by position,
                                            // so XData is used only when XTime is absent, empty or
                                            // "0", even when XData appears first.
                                            XmlNode xtimeNode = attNodes.GetNamedItem(DrawlineConfigNames.XTime);
                                            if (xtimeNode == null || string.IsNullOrEmpty(xtimeNode.Value) || xtimeNode.Value == NoNextLine)
                                            {
                                                //时间节点
                                                string xDataValue = (attObj as XmlNode)?.Value;
                                                if (!string.IsNullOrEmpty(xDataValue))
                                                {
                                                    // Values of at least 8 characters are absolute
                                                    // times. On candle charts they are parsed as date
                                                    // strings; on other charts they are converted from a
                                                    // long by TimeHelper.FromGarvitiaTime. Shorter
                                                    // values are offsets from the first key point.
                                                    if (xDataValue.Length >= 8)
                                                    {
                                                        //日期、分钟、K线
                                                        if (func.IsCandle())//K线
                                                        {
                                                            keyPoint.RealTime = TryParseExactDateTime(xDataValue);
                                                        }
                                                        else
                                                        {
                                                            //分钟
                                                            if (long.TryParse(xDataValue, out long l))
                                                            {
                                                                keyPoint.RealTime = TimeHelper.FromGarvitiaTime(l);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //分时线
                                                        List<KeyPointData> points = graphics.XmlPointData;

                                                        // This needs a key point that was already appended.
                                                        // A first key point with a short XData value
                                                        // therefore gets no time.
                                                        KeyPointData firstPoint = points?.FirstOrDefault();
                                                        if (firstPoint != null)
                                                        {
                                                            if (int.TryParse(xDataValue, out int iDistance))
                                                            {
                                                                // For example, if the first point's time is at index
                                                                // 100 and XData is "3", this point takes the time at
                                                                // index 103 and records Distance 3. That overwrites
                                                                // any Distance attribute read earlier.
                                                                int nextShowCount = func.GetIndexByDatetime(firstPoint.RealTime) + iDistance;
                                                                keyPoint.RealTime = func.GetDatetimeByIndex(nextShowCount);
                                                                keyPoint.Distance = iDistance;
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                        }
                                        else if (attName == DrawlineConfigNames.YData)
                                        {
                                            //点节点
                                            if (double.TryParse(attValue, out double yddataValue))
                                            {
                                                keyPoint.Price = yddataValue;
                                            }
                                        }
                                        else if (attName == DrawlineConfigNames.OpenPrice)
                                        {
                                            //点节点
                                            if (double.TryParse(attValue, out double openPrice))
                                            {
                                                keyPoint.OpenPrice = openPrice;
                                            }
                                        }
                                        else if (attName == DrawlineConfigNames.FuQuanState)
                                        {
                                            keyPoint.FuquanState = attValue;
                                        }
                                        else
                                        {
                                            keyPoint.ExtraProperty[attName] = attValue;
                                        }
                                    }
                                    // A later IsBasePoint point replaces any base point set by an
                                    // earlier BasePoint or KeyPoint node.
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
                            else if(cnName == DrawlineConfigNames.DynamicLineConfig)
                            {
                                // Scale-line configs are read only for multi-scale line graphics;
                                // these nodes are ignored on other types.
                                if(graphics is GraphicsMultiScaleLinesBase)
                                {
                                    XmlAttributeCollection attNodes = childNode.Attributes;
                                    SetMultiLineConfig(graphics, attNodes);
                                }
                            }
                        }
                    }
                    // For the four straight-line types with exactly two points, the extend flag
                    // from ReadAttributeNodes is turned into endpoint flags. Other counts and
                    // types keep the ExtendLine value the handlers set.
                    if (graphics.ID == (int)WeldalioDrawLineType.DLTYPE_VERTICALLINE ||
                        graphics.ID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALLINE ||
                        graphics.ID == (int)WeldalioDrawLineType.DLTYPE_RAYLINE ||
                        graphics.ID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE)
                    {
                        // Any other extendLine value, such as NoExtend, falls through all branches
                        // and leaves ExtendLine unchanged.
                        if (graphics.XmlPointData.Count == 2)
                        {
                            if (graphics.ID == (int)WeldalioDrawLineType.DLTYPE_HORIZONTALRAYLINE && extendLine == End)
                            {
                                graphics.ExtendLine = End;
                            }
                            else if (extendLine == LeftAndRight)
                            {
                                graphics.ExtendLine = StartAndEnd;
                            }
                            else if (extendLine == Left)
                            {
                                // Left extends from the point with the smaller Distance. With
                                // distances 0 and 5 that is point 0, so the result is Start. Equal
                                // distances also give Start. Right below mirrors this rule and
                                // falls back to End.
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
                                    graphics.ExtendLine = Start;
                                }
                            }
                            else if (extendLine == Right)
                            {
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
                }
                return graphics;
            }
            catch (Exception ex)
            {
                // The full exception text is logged and null is returned, so GetDrawLineFromXml
                // skips point conversion for this node.
                ToolSet.Current.Logger?.Error("读取画线xml节点出错，" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Applies one DynamicLineConfig node to the scale line with the index given in its
        /// DynamicLineIndex attribute. Nothing changes when the attributes are null, the index is
        /// missing or non-numeric, or GetLineConfig returns null for it.
        /// </summary>
        public static void SetMultiLineConfig(GraphicsBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            if(scaleLineAttributes == null)
            {
                return;
            }
            var index = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            if (index != null && int.TryParse(index.Value, out int idx))
            {
                var lineConfig = graphicsMulti.GetLineConfig(idx);
                if(lineConfig != null)
                {
                    // Set only by a non-empty background brush key. Opacity is therefore taken
                    // from the node only when that brush key precedes the opacity attribute in
                    // document order; otherwise opacity is forced to 0.
                    bool changeOpacity = false;
                    foreach (XmlNode attObj in scaleLineAttributes)
                    {
                        XmlNode attNode = attObj as XmlNode;
                        if (attNode == null)
                            continue;
                        var attName = attNode.Name;
                        // A null value becomes an empty string, which makes the empty-brush check
                        // below apply to it.
                        string attValue = attNode.Value ?? "";
                        if (attName == DrawlineConfigNames.DynamicLineScale)
                        {
                            if (double.TryParse(attValue, out double scale))
                            {
                                lineConfig.Scale = scale;
                            }
                        }
                        else if(attName == DrawlineConfigNames.DynamicLineIndex)
                        {
                            continue;
                        }                     
                        else if(attName == DrawlineConfigNames.DynamicLineIsChecked)
                        {
                            // Only "1" checks the line. Leaving the attribute out keeps the
                            // unchecked state set in CreateGraphicsFromXml.
                            lineConfig.IsChecked = (attValue?.ToLower() == "1");
                        }
                        //4.2.8.20版本增加了背景透明度和底色属性，但为了兼容4.2.8.19版本，用底色为空来确认通过修改设置面板保存的画线属性内含背景透明度属性
                        else if(attName == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                        {
                            //若底色为空，则修改背景透明度为0时忽略
                            if (string.IsNullOrEmpty(attValue))
                            {
                                lineConfig.Opacity = 0;
                            }
                            else
                            {
                                changeOpacity = true;
                                lineConfig.Brushkey = attValue;
                            }
                        }
                        else if(attName == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                        {
                            // For example, a brush key "k" followed by opacity "0.4" gives 0.4.
                            // The opacity attribute alone, or one placed before the brush key,
                            // gives 0.
                            if (changeOpacity)
                            {
                                if (double.TryParse(attValue, out double opacity))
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
                            // Unrecognised attributes are kept in the config's ExtraProperty under
                            // their own names.
                            lineConfig.ExtraProperty[attName] = attValue;
                        }
                    }
                }                          
            }
        }

        /// <summary>
        /// Parses compact timestamps by length and returns a default DateTime (MinValue) for null,
        /// empty or unparseable input rather than throwing. Exactly 8 characters use yyyyMMdd, 9 to
        /// 12 use yyyyMMddHHmm, more than 12 use yyyyMMddHHmmss, and fewer than 8 use a general
        /// culture-dependent parse.
        /// </summary>
        public static DateTime TryParseExactDateTime(string time)
        {
            DateTime resu = new DateTime();
            try
            {
                if (string.IsNullOrEmpty(time))
                    return resu;
                // Callers such as the key-point reader test for length 8 or more to choose this
                // method, so shorter strings reach only the general parse below.
                if (time.Length == 8)
                {
                    String format = "yyyyMMdd";
                    if (DateTime.TryParseExact(time, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out resu))
                    {
                        return resu;
                    }
                }
                else if (time.Length > 8 && time.Length < 13)
                {
                    // Only exactly 12 digits can match this format, so 9 to 11 character inputs
                    // always return the default.
                    String format = "yyyyMMddHHmm";
                    if (DateTime.TryParseExact(time, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out resu))
                    {
                        return resu;
                    }
                }
                else if (time.Length > 12)
                {
                    String format = "yyyyMMddHHmmss";
                    // Likewise only exactly 14 characters match here; 13 or 15 and more return the
                    // default.
                    if (DateTime.TryParseExact(time, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out resu))
                    {
                        return resu;
                    }
                }
                else
                {
                    // This fallback parses with the current culture, so the same text may give
                    // different results on machines with different regional settings.
                    if (DateTime.TryParse(time, out resu))
                    {
                        return resu;
                    }
                }
            }
            catch
            {
                // A failed TryParseExact already leaves resu at its default; this catch only
                // covers unexpected exceptions.
                resu = new DateTime();
            }

            return resu;
        }

        /// <summary>
        /// Handler for attributes that are accepted without changing the graphics, so that they are
        /// kept out of ExtraProperty.
        /// </summary>
        internal static object ReturnTrue(string nodevalue, GraphicsBase graphics, int lineType)
        {
            return true;
        }

        //获取品种可见的周期
        public static bool GetCrossPeriodLineVisible(int periodId)
        {
            // Chooses a period band from the id and reports whether cross-period lines show on
            // that period. The bands are tested in order and the first match wins. Within a band,
            // the line is hidden when the band's group is unchecked or when the band's
            // CrossPeriodList has an unchecked entry with this id. An id missing from the list, or
            // outside every band, is visible. The configuration is fetched again on each access.
            if ((int)Periods.one_min.GetRealId() - 5 <= periodId && periodId < Periods.five_sec.GetRealId())//分钟级
            {
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().MinuteLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().MinuteLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.five_sec.GetRealId() - 5 <= periodId && periodId < Periods.day.GetRealId())//秒级
            {
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().SecondLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().SecondLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.day.GetRealId() <= periodId && periodId < Periods.week.GetRealId())//日线级
            {
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().DayLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().DayLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.week.GetRealId() <= periodId && periodId < Periods.month.GetRealId())//周线级
            {
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().WeekLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().WeekLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            else if (Periods.month.GetRealId() <= periodId && periodId < Periods.year.GetRealId())//月, 季线级
            {
                // Season periods must pass both the season group and the month group. A checked
                // season is still hidden when the month group is unchecked.
                if (periodId == Periods.season.GetRealId())//季线
                {
                    if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().SeasonLevelPeriods.IsChecked)
                    {
                        return false;
                    }
                    var seasonItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().SeasonLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                    if (seasonItem != null && !seasonItem.IsChecked)
                    {
                        return false;
                    }
                }
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().MonthLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().MonthLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            else if (periodId >= Periods.year.GetRealId())//年
            {
                if (!Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().YearLevelPeriods.IsChecked)
                {
                    return false;
                }
                var crossItem = Jalsavan.Sdk.AppService.ConfigAccessor.Get<ChartShowConfig>().YearLevelPeriods.CrossPeriodList.Find(x => x.PeriodId == periodId);
                if (crossItem != null && !crossItem.IsChecked)
                {
                    return false;
                }
            }
            // Reached when no check rejected the id, including ids below the first band's lower
            // bound.
            return true;
        }

        /// <summary>
        /// Subtracts the base of the band the id falls in, testing the highest base first, to get a
        /// count within the band. For example, 12291 gives 3, 28675 gives 3, and ids below 12288
        /// give 1.
        /// </summary>
        public static int GetPeriodRangeCount(int periodID)
        {
            int k = 1;
            if (periodID >= 28672)
            {
                k = periodID - 28672;
            }
            else if (periodID >= 24576)
            {
                k = periodID - 24576;
            }
            else if (periodID >= 20480)
            {
                k = periodID - 20480;
            }
            else if (periodID >= 16384)
            {
                k = periodID - 16384;
            }
            else if (periodID >= 12544)
            {
                k = periodID - 12544;
                // In the 12544 band a zero remainder means 5, e.g. 12544 gives 5 rather than 1.
                if (k == 0)
                {
                    return 5;
                }
            }
            else if (periodID >= 12288)
            {
                k = periodID - 12288;
            }

            // In every other band a zero remainder becomes 1, so 16384 gives 1 and the result is
            // never 0.
            if (k == 0)
            {
                return 1;
            }
            return k;
        }

        /// <summary>
        /// Estimates how many candles one trading day holds for the period id, given the trading
        /// minutes per day. Ids of 16384 or more always return 0.
        /// </summary>
        public static int GetPeriodOneDayCandleCount(int periodID, double tradeMinutes)
        {
            int candleCount = 0;
            if (periodID < 16384)
            {
                if (periodID >= 12544)
                {
                    int multiple = periodID - 12544;
                    if (multiple == 0)
                    {
                        multiple = 5;
                    }

                    // Integer division: multiple 5 gives 12 candles per minute, so 240 minutes
                    // give 2880 candles. Multiples above 60 make candleNum 0 and the count 0.
                    int candleNum = 60 / multiple;
                    candleCount = (int)(tradeMinutes * candleNum);
                }
                else if (periodID >= 12288)
                {
                    int multiple = periodID - 12288;
                    if (multiple == 0)
                    {
                        // A zero multiple counts one candle per minute plus one, e.g. 240 minutes
                        // give 241.
                        candleCount = (int)tradeMinutes + 1;
                    }
                    else
                    {
                        // Rounds up so a partial last candle counts, e.g. 240 minutes with
                        // multiple 7 gives 34.28, which becomes 35.
                        candleCount = (int)Math.Ceiling(tradeMinutes / multiple);
                    }
                }
                else
                {
                    // Below 12288 the fractional part of the minutes is dropped, e.g. 239.9 gives
                    // 239.
                    candleCount = (int)tradeMinutes;
                }
            }

            return candleCount;
        }

        /// <summary>
        /// 自增一天，跳过周六日
        /// </summary>
        public static DateTime AddOneDay(DateTime currentDateTime)
        {
            currentDateTime = currentDateTime.AddDays(1);
            //遇到周六日跳天，如周五右边偏移后进入周六，自增有效点到周一
            while (currentDateTime.DayOfWeek == DayOfWeek.Saturday || currentDateTime.DayOfWeek == DayOfWeek.Sunday)
            {
                // Saturday and Sunday are skipped, so Friday and Saturday both move to Monday. The
                // time of day is kept, and no other non-trading days are considered.
                currentDateTime = currentDateTime.AddDays(1);
            }
            return currentDateTime;
        }
    }
}
