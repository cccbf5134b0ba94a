/*
 * Manages saved chart drawing lines: it builds the per-account folder that holds them, pulls
 * market and code out of file paths under that folder, and looks up a security's price step and
 * trade unit, falling back to market info when no variety entry matches. CreateGraphicsFromXml
 * turns one XML line node into a GraphicsBase. It reads the node's attributes first, then its
 * point and scale-line child nodes, then settles the final extend mode. GetDrawLineFromXml wraps
 * it and maps the stored points onto chart positions. SetDrawlineNodeValue writes the same shape
 * back, so the attribute names, the "1"/"0" flags and the yyyyMMddHHmmss times must stay in step
 * between reading and writing.
 */
using Flight.Base;
using Flight.Sdk.Business;
using Weldalio.Core;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.Graphics;
using Weldalio.DrawLineTool.Model;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace Weldalio.DrawLineTool.Util
{
    /// <summary>
    /// 画线工具公共方法
    /// </summary>
    internal static class DrawLineCommon
    {
        /// <summary>
        /// Name of the XML root element for saved lines, and also the last folder segment of
        /// DrawLineFolder, so both the file layout and the document layout rely on this one value.
        /// </summary>
        public const string DRAWLINEDATAROOT = "DrawLineData";
        public const string UNLOCKDRAWLINETIP = "请先解锁画线";
        public const string GRAFFILINEUNABLECROSS = "自由画线不支持跨周期!";
        public const string SENSITIVEWORDWARNING = "您的输入包含敏感词汇，请重新输入!";

        /// <summary>
        /// Extend-mode values stored in ExtendLine. LeftAndRight (12) equals Left plus Right (8+4)
        /// and UpAndDown (3) equals Up plus Down (2+1), but StartAndEnd (256) is a value of its
        /// own, not Start plus End (192), so these cannot be combined or tested as bit masks.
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
        /// Arrow values stored in ArrowType. ArrowStartAndEnd (3) is ArrowStart plus ArrowEnd. When
        /// loading, any other number is turned into NoArrow.
        /// </summary>
        public const int ArrowStart = 1;
        public const int ArrowEnd = 2;
        public const int ArrowStartAndEnd = 3;
        public const int NoArrow = 4;

        /// <summary>
        /// Read again on every access, so the folder below follows whichever account holds the
        /// current token at that moment.
        /// </summary>
        public static string UserName => Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;

        public static string DrawLineFolder
        {
            get { return $"{AppDomain.CurrentDomain.BaseDirectory}users\\{UserName}\\{DRAWLINEDATAROOT}"; }
        }
        /// <summary>
        /// Returns the part of fullPath below DrawLineFolder, with leading separators removed and
        /// backslashes turned into forward slashes; for example, folder + "\M_C\a.xml" gives
        /// "M_C/a.xml". The prefix match ignores case. It returns an empty string for null or empty
        /// input and for paths outside the folder.
        /// </summary>
        public static string GetConfigNameFromPath(string fullPath)
        {
            if (!string.IsNullOrEmpty(fullPath))
            {
                if (fullPath.StartsWith(DrawLineFolder, StringComparison.OrdinalIgnoreCase))
                {
                    // Leading separators are trimmed so the name never starts with a slash,
                    // whichever separator the caller used after the folder.
                    return fullPath.Substring(DrawLineFolder.Length).TrimStart(new char[] { '\\', '/' }).Replace('\\', '/');
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Takes the first folder segment below DrawLineFolder and splits it at underscores. The
        /// first piece becomes market and the remaining pieces, joined again with "_", become code,
        /// so "X_AB_1\f.xml" gives market "X" and code "AB_1". Both outputs stay empty when it
        /// returns false.
        /// </summary>
        public static bool GetMarketCodeFromPath(string fullPath, out string market, out string code)
        {
            market = string.Empty;
            code = string.Empty;
            if (!string.IsNullOrEmpty(fullPath))
            {
                if (!fullPath.StartsWith(DrawLineFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                string str = fullPath.Substring(DrawLineFolder.Length).TrimStart(new char[] { '\\', '/' }).Replace('\\', '/');
                // Splitting on both separators with RemoveEmptyEntries means doubled slashes do
                // not create empty segments. A path equal to the folder itself yields no segment
                // and returns false.
                string[] subList = str.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (subList.Length <= 0)
                {
                    return false;
                }
                string[] nodeList = subList[0].Split('_');
                // At least one underscore is needed. A segment "_AB" still passes, giving an empty
                // market and code "AB" and returning true. A segment without any underscore
                // returns false.
                if (nodeList.Length > 1)
                {
                    market = nodeList[0];
                    code = string.Join("_", nodeList.Skip(1));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取证券价格步长
        /// </summary>
        public static async Task<double> GetPriceStepHandlerAsync(Core.Security security)
        {
            // The variety table must be loaded before the TryGetValue lookup below, otherwise
            // every security would fall through to the decimal-digit fallback.
            await Jalsavan.Sdk.VarietyManager.InitVariety().ConfigureAwait(false);

            var quamevikCode = security.Code.ToString();
            // For securities where IsGood holds, the code used in the lookup is replaced by the
            // result of FutureHelper.GetQuamevikOrderCode. For all others, the security's own code
            // string is used as it is.
            if (Core.Security.IsGood(security))
            {
                quamevikCode = await FutureHelper.GetQuamevikOrderCode(security);
            }
            var code_f = new Jalsavan.Sdk.Code_F(quamevikCode);
            // The variety code taken from Code_F is the key into VarietyInfos. When it is found,
            // the variety's PriceStep is returned unchanged.
            if (Jalsavan.Sdk.VarietyManager.VarietyInfos.TryGetValue(code_f.GetVarietyCode(), out VarietyInfo variety))
            {
                return variety.PriceStep;
            }
            else
            {
                // Fallback step is one unit in the last decimal place: 2 digits give 1/10^2 = 0.01
                // and 3 digits give 0.001. Zero or negative digits give a step of 1.
                double decimalDigits = security.Market.Info.DecimalDigits;
                if (decimalDigits <= 0)
                {
                    return 1;
                }
                return 1.0 / Math.Pow(10, decimalDigits);
            }
        }


        /// <summary>
        /// 获取交易时段
        /// </summary>
        public static async Task<Weldalio.Core.TradeTimeSpanCollection> GetTradeTimeHandlerAsync(Core.Security security)
        {
            // Passes fixed arguments false and 0 to the quote service and returns its collection
            // as is, with no caching here.
            return await Jalsavan.Sdk.TradeTimeServer.GetTradeTimeFromQuote(security, false, 0).ConfigureAwait(false);
        }

        /// <summary>
        /// 获取证券交易单位
        /// </summary>
        public static async Task<double> GetTradeUnitHandlerAsync(Core.Security security)
        {
            // Uses the same loading and lookup as GetPriceStepHandlerAsync, so both methods agree
            // on which securities have variety info.
            await Jalsavan.Sdk.VarietyManager.InitVariety().ConfigureAwait(false);

            var quamevikCode = security.Code.ToString();
            if (Core.Security.IsGood(security))
            {
                quamevikCode = await FutureHelper.GetQuamevikOrderCode(security);
            }
            var code_f = new Jalsavan.Sdk.Code_F(quamevikCode);
            if (Jalsavan.Sdk.VarietyManager.VarietyInfos.TryGetValue(code_f.GetVarietyCode(), out VarietyInfo variety))
            {
                // The found entry only acts as a gate; the unit itself comes from GetTradeUnit,
                // cast to int so any fractional part is dropped, and then widened back to double.
                return (int)Jalsavan.Sdk.VarietyManager.GetTradeUnit(code_f);
            }
            else
            {
                // Without a variety entry, the market's shares-per-unit value is used.
                return security.Market.Info.ShareCountPerUnit;
            }
        }

        /// <summary>
        /// Returns the children of the DrawLineData root element, each one a saved line. It returns
        /// null, not an empty list, when the root is missing or has no children, so callers must
        /// check for null before iterating.
        /// </summary>
        internal static XmlNodeList LoadGraphicsFromXml(XmlDocument xmlDoc)
        {
            var rootNode = xmlDoc.SelectSingleNode(DRAWLINEDATAROOT);
            if (rootNode == null)
            {
                return null;
            }
            if (!rootNode.HasChildNodes)
            {
                return null;
            }
            if (rootNode.ChildNodes.Count == 0)
            {
                return null;
            }
            return rootNode.ChildNodes;
        }

        /// <summary>
        /// 从xml文件节点中加载画线工具
        /// </summary>
        /// <param name="drawlineNode">xml文件画线节点</param>
        internal static GraphicsBase GetDrawLineFromXml(DrawLineChartFunction func,
            XmlNode drawlineNode, List<DateTime> allDateTimes, double firstPtX, DateTime firstTime, int firstInAllDataIndex)
        {
            // Creation comes first; a null result, for example from an unknown type or a bad
            // attribute, is returned as null without any chart mapping.
            var drawline = CreateGraphicsFromXml(drawlineNode);
            if (drawline != null)
            {
                // ChartFunction is set before XmlPointToKeyPoint so that the conversion can use
                // the chart it belongs to.
                drawline.ChartFunction = func;
                //K线时，当前周期没数据时画线工具坐标刷新后置为空，后续周期有数据后可正常刷新
                if (func.IsCandle())
                {
                    // Only candle charts guard against an empty time list. On other charts the
                    // conversion runs even when allDateTimes is empty.
                    if (allDateTimes.Count > 0)
                    {
                        drawline.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                    }
                    else
                    {
                        drawline.CanDraw = false;
                    }
                }
                else
                {
                    drawline.XmlPointToKeyPoint(allDateTimes, firstPtX, firstTime, firstInAllDataIndex);
                }
            }
            return drawline;
        }

        /// <summary>
        /// Builds a line from one XML node in three passes: resolve and create the type, apply
        /// every attribute, then read the point and scale-line children. It returns null when
        /// attributes are missing, the type is unparsable or unknown, a graffiti origin size is
        /// unparsable, or any exception is thrown and logged.
        /// </summary>
        internal static GraphicsBase CreateGraphicsFromXml(XmlNode lineNode)
        {
            try
            {
                var attrLine = lineNode.Attributes;
                if (attrLine == null)
                {
                    return null;
                }

                GraphicsBase drawline = null;
                var attrId = attrLine.GetNamedItem(DrawlineConfigNames.LineType);
                var lineTypeId = 0;
                // Saved type ids are remapped before creation: 102 becomes 70, and 104 becomes 87.
                // Because 102 passes through 70, a 102 entry whose name matches the check below
                // also ends at 18.
                if (attrId != null && int.TryParse(attrId.Value, out lineTypeId))
                {
                    if (lineTypeId == 102)
                    {
                        lineTypeId = 70;
                    }
                    if (lineTypeId == 70) //椭圆历史数据没有类型，根据名称判断
                    {
                        var attrType = attrLine.GetNamedItem(DrawlineConfigNames.LineName);
                        if (attrType != null && attrType.Name == DrawlineConfigNames.LineName && attrType.Value == "椭圆")
                        {
                            lineTypeId = 18;
                        }
                    }
                    if (lineTypeId == 104)
                    {
                        lineTypeId = 87;
                    }

                    // CreateGraphicsById returns null for ids it does not know, which the next
                    // check turns into a null result.
                    drawline = HelperFunctions.CreateGraphicsById(lineTypeId);
                }

                if (drawline == null)
                {
                    return null;
                }

                // Filled while the attributes are read and used after the loop. The two "is" flags
                // record whether the ArrowType and ExtendLine attributes were present, and
                // extendLineValue also feeds the two-point extend conversion at the end.
                bool isBackgroundVisible = true;
                bool isExtendLine = false;
                bool isArrowType = false;
                int extendLineValue = NoExtend;
                int arrowType = NoArrow;
                // Attributes are read in document order. The one cross-attribute rule still holds
                // in either order: an empty background brush key turns the background off, whether
                // BackgroundVisible comes before it or after it.
                foreach (var item in attrLine)
                {
                    var attrNode = item as XmlNode;
                    if (attrNode == null || attrNode.Value == null)
                    {
                        continue;
                    }
                    string name = attrNode.Name;
                    if (name == DrawlineConfigNames.CloudId)
                    {
                        long id;
                        if (long.TryParse(attrNode.Value, out id))
                        {
                            drawline.CloudID = id;
                        }
                    }
                    else if (name == DrawlineConfigNames.LineType)
                    {
                        // The type was already used above; skipping it keeps it out of
                        // ExtraProperty, where it would otherwise be written twice on save.
                        continue;
                    }
                    else if (name == DrawlineConfigNames.LineName)
                    {
                        if (!string.IsNullOrEmpty(attrNode.Value))
                        {
                            drawline.LineName = attrNode.Value;
                        }
                    }
                    else if (name == DrawlineConfigNames.IsVisible)
                    {
                        // Only the exact text "1" counts as visible. "0", "true" or any other text
                        // hides the line. The same "1"-only rule applies to every flag read below.
                        if (attrNode.Value.ToLower() != "1")
                        {
                            drawline.XmlVisible = false;
                        }
                        else
                        {
                            drawline.XmlVisible = true;
                        }
                    }
                    else if (name == DrawlineConfigNames.LineThickness)
                    {
                        double v;
                        if (double.TryParse(attrNode.Value, out v))
                        {
                            // Thickness is clamped to 1..4 and then truncated: 0.5 gives 1, 2.7
                            // gives 2 and 9 gives 4.
                            if (v < 1.0)
                            {
                                v = 1;
                            }
                            else if (v > 4.0)
                            {
                                v = 4.0;
                            }
                            drawline.LineThickness = (int)v;
                        }
                    }
                    else if (name == "Color")
                    {
                        int color;
                        if (int.TryParse(attrNode.Value, out color))
                        {
                            drawline.ObjectColor = HelperFunctions.IntToColor(color);
                        }
                    }
                    else if (name == DrawlineConfigNames.IsCrossPeriodLine)
                    {
                        if (attrNode.Value.ToLower() == "1")
                        {
                            drawline.IsCrossPeriodLine = true;
                        }
                        else
                        {
                            drawline.IsCrossPeriodLine = false;
                        }
                    }
                    else if (name == DrawlineConfigNames.SourcePeriodID)
                    {
                        drawline.SourcePeriodID = attrNode.Value;
                    }
                    else if (name == DrawlineConfigNames.PeriodID)
                    {
                        // The PeriodID attribute fills LastModifyPeriodID; SetDrawlineNodeValue
                        // writes that property back under the same name.
                        drawline.LastModifyPeriodID = attrNode.Value;
                    }
                    else if (name == DrawlineConfigNames.IsLocked)
                    {
                        if (attrNode.Value.ToLower() == "1")
                        {
                            drawline.Locked = true;
                        }
                        else
                        {
                            drawline.Locked = false;
                        }
                    }
                    else if (name == DrawlineConfigNames.IsPercentageMode)
                    {
                        // Percentage mode applies only to profit/loss lines. For every other type
                        // the attribute is read and dropped, not stored in ExtraProperty.
                        var line = drawline as GraphicsProfitLossbase;
                        if (line != null)
                        {
                            if (attrNode.Value.ToLower() == "1")
                            {
                                line.IsPercentageMode = true;
                            }
                            else
                            {
                                line.IsPercentageMode = false;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.LineBrushKey)
                    {
                        drawline.LineBrushKey = attrNode.Value;
                    }
                    else if (name == DrawlineConfigNames.BackgroundBrushKey)
                    {
                        // An empty brush key both hides the background and clears
                        // isBackgroundVisible, so a later BackgroundVisible "1" cannot turn it
                        // back on.
                        if (string.IsNullOrEmpty(attrNode.Value))
                        {
                            drawline.BackgroundVisible = false;
                            isBackgroundVisible = false;
                        }
                        else
                        {
                            string backgroundBrushKey = attrNode.Value;
                            // The F1 brush key is replaced by Gray1 on load, so a line saved with
                            // F1 is written back with Gray1.
                            if (backgroundBrushKey == Weldalio.UI.BrushKeys.F1) {
                                backgroundBrushKey = Weldalio.UI.BrushKeys.Gray1;
                            }
                            drawline.BackgroundBrushKey = backgroundBrushKey;
                        }
                    }
                    else if (name == DrawlineConfigNames.LineOpacity)
                    {
                        double opacity;
                        if (double.TryParse(attrNode.Value, out opacity))
                        {
                            // Parsed opacity is used without clamping; an unparsable value falls
                            // back to fully opaque (1).
                            drawline.LineOpacity = opacity;
                        }
                        else
                        {
                            drawline.LineOpacity = 1;
                        }
                    }
                    else if (name == DrawlineConfigNames.BackgroundVisible)
                    {
                        if ((attrNode.Value.ToLower() == "0") || !isBackgroundVisible)
                        {
                            drawline.BackgroundVisible = false;
                        }
                        else
                        {
                            drawline.BackgroundVisible = true;
                        }
                    }
                    else if (name == DrawlineConfigNames.BackgroundOpacity)
                    {
                        double opacity;
                        if (double.TryParse(attrNode.Value, out opacity))
                        {
                            drawline.BackgroundOpacity = opacity;
                        }
                        else
                        {
                            drawline.BackgroundOpacity = 1;
                        }
                    }
                    else if (name == DrawlineConfigNames.DashLineType)
                    {
                        int dashType;
                        if (int.TryParse(attrNode.Value, out dashType))
                        {
                            // Any integer is accepted as the dash type without a range check;
                            // unparsable text resets it to 0.
                            drawline.DashLineType = dashType;
                        }
                        else
                        {
                            drawline.DashLineType = 0;
                        }
                    }
                    else if (name == DrawlineConfigNames.IsShowTextMark)
                    {
                        if (attrNode.Value.ToLower() == "1")
                        {
                            drawline.IsShowTextMark = true;
                        }
                        else
                        {
                            drawline.IsShowTextMark = false;
                        }
                    }
                    else if (name == DrawlineConfigNames.FuQuanState)
                    {
                        if (!string.IsNullOrEmpty(attrNode.Value))
                        {
                            drawline.FuquanState = attrNode.Value;
                        }
                    }
                    else if (name == DrawlineConfigNames.ArrowType)
                    {
                        // The flag is set even when the type is not one of the four cases or the
                        // value does not parse, which also stops the default arrow from being
                        // applied after the loop.
                        isArrowType = true;
                        switch (lineTypeId)
                        {
                            case 49:
                            case 62:
                            case 48:
                            case 16:
                                {
                                    // Values 1, 2 and 3 are kept and any other number becomes
                                    // NoArrow (4). If the text does not parse, ArrowType is left
                                    // unchanged.
                                    if (int.TryParse(attrNode.Value, out arrowType))
                                    {
                                        if (arrowType == ArrowEnd)
                                        {
                                            arrowType = ArrowEnd;
                                        }
                                        else if (arrowType == ArrowStart)
                                        {
                                            arrowType = ArrowStart;
                                        }
                                        else if (arrowType == ArrowStartAndEnd)
                                        {
                                            arrowType = ArrowStartAndEnd;
                                        }
                                        else if (arrowType == NoArrow)
                                        {
                                            arrowType = NoArrow;
                                        }
                                        else
                                        {
                                            arrowType = NoArrow;
                                        }
                                        drawline.ArrowType = arrowType;
                                    }
                                }
                                break;
                        }
                    }
                    else if (name == DrawlineConfigNames.ExtendLine)
                    {
                        // A stored 0 means "use this type's default": 49 and 54 give 12
                        // (LeftAndRight), 55 gives 3 (UpAndDown), 48 gives 64 (End) and all others
                        // give 32 (NoExtend).
                        isExtendLine = true;
                        if (int.TryParse(attrNode.Value, out extendLineValue))
                        {
                            if (extendLineValue == 0)
                            {
                                switch (lineTypeId)
                                {
                                    case 49:
                                        extendLineValue = 12;
                                        break;
                                    case 54:
                                        extendLineValue = 12;
                                        break;
                                    case 55:
                                        extendLineValue = 3;
                                        break;
                                    case 48:
                                        extendLineValue = 64;
                                        break;
                                    default:
                                        extendLineValue = 32;
                                        break;
                                }
                            }
                            // For type 48 a stored 16 is converted to 12, which the two-point
                            // block at the end turns into StartAndEnd.
                            if (extendLineValue == 16 && lineTypeId == 48)
                            {
                                extendLineValue = 12;
                            }
                            drawline.ExtendLine = extendLineValue;
                        }
                        else
                        {
                            // With unparsable text, types 16, 62, 54 and 55 get ExtendLine set
                            // directly. Types 49 and 48 only get the local value, so the two-point
                            // conversion at the end decides. Other types get NoExtend.
                            switch (lineTypeId)
                            {
                                case 49:
                                    extendLineValue = 12;
                                    break;
                                case 16:
                                    extendLineValue = 32;
                                    drawline.ExtendLine = extendLineValue;
                                    break;
                                case 48:
                                    extendLineValue = 64;
                                    break;
                                case 62:
                                    extendLineValue = 32;
                                    drawline.ExtendLine = extendLineValue;
                                    break;
                                case 54:
                                    extendLineValue = 12;
                                    drawline.ExtendLine = extendLineValue;
                                    break;
                                case 55:
                                    extendLineValue = 3;
                                    drawline.ExtendLine = extendLineValue;
                                    break;
                                default:
                                    drawline.ExtendLine = NoExtend;
                                    break;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.TextFontBrushKey)
                    {
                        // Text attributes are applied only to text-based lines; on other types
                        // they are read and dropped.
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            line.TextFontBrushKey = attrNode.Value;
                        }
                    }
                    else if (name == DrawlineConfigNames.TextFontFamilyName)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            line.TextFontFamilyName = attrNode.Value;
                        }
                    }
                    else if (name == DrawlineConfigNames.TextContent)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            line.TextContent = attrNode.Value;
                        }
                    }
                    else if (name == DrawlineConfigNames.TextBold)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            if (attrNode.Value.ToLower() == "1")
                            {
                                line.TextBold = true;
                            }
                            else
                            {
                                line.TextBold = false;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.TextUnderline)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            if (attrNode.Value.ToLower() == "1")
                            {
                                line.TextUnderline = true;
                            }
                            else
                            {
                                line.TextUnderline = false;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.TextFontSize)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            double fontSize;
                            if (double.TryParse(attrNode.Value, out fontSize))
                            {
                                line.TextFontSize = fontSize;
                            }
                            else
                            {
                                // Unparsable font size falls back to 14.
                                line.TextFontSize = 14;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.TextBorderVisible)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            if (attrNode.Value.ToLower() == "1")
                            {
                                line.BorderVisible = true;
                            }
                            else
                            {
                                line.BorderVisible = false;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.TextMaxLength)
                    {
                        var line = drawline as GraphicsTextBase;
                        if (line != null)
                        {
                            int maxLength;
                            if (int.TryParse(attrNode.Value, out maxLength))
                            {
                                // Zero, negative or unparsable values all become -1, so -1 is the
                                // only stored form of "no limit" after loading.
                                if (maxLength <= 0)
                                {
                                    maxLength = -1;
                                }
                                line.TextMaxLength = maxLength;
                            }
                            else
                            {
                                line.TextMaxLength = -1;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.GraffitiPath)
                    {
                        var line = drawline as GraphicsGraffitiLine;
                        if (line != null)
                        {
                            // The value is parsed with WPF path syntax and flattened into line
                            // segments. Malformed text throws, which the catch below turns into a
                            // null result for the whole line.
                            line.GraffitiPath = System.Windows.Media.Geometry.Parse(attrNode.Value).GetFlattenedPathGeometry();
                        }
                    }
                    else if (name == DrawlineConfigNames.OriginXUnitWidth)
                    {
                        var line = drawline as GraphicsGraffitiLine;
                        if (line != null)
                        {
                            double xUnitWidth;
                            if (double.TryParse(attrNode.Value, out xUnitWidth))
                            {
                                line.OriginXUnitWidth = xUnitWidth;
                            }
                            else
                            {
                                // Unlike every other attribute, an unparsable origin width or
                                // height discards the whole line, because the graffiti path cannot
                                // be scaled without it.
                                return null;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.OriginYUnitHeight)
                    {
                        var line = drawline as GraphicsGraffitiLine;
                        if (line != null)
                        {
                            double yUnitHeight;
                            if (double.TryParse(attrNode.Value, out yUnitHeight))
                            {
                                line.OriginYUnitHeight = yUnitHeight;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else if (name == DrawlineConfigNames.InitOverTurnState)
                    {
                        var line = drawline as GraphicsGraffitiLine;
                        if (line != null)
                        {
                            if (attrNode.Value.ToLower() == "1")
                            {
                                line.InitOverTurnState = true;
                            }
                            else
                            {
                                line.InitOverTurnState = false;
                            }
                        }
                    }
                    else
                    {
                        // Attributes with unknown names are kept in ExtraProperty and written back
                        // verbatim by SetDrawlineNodeValue, so a load followed by a save keeps
                        // them.
                        drawline.ExtraProperty[name] = attrNode.Value;
                    }
                }

                // When the node has no ArrowType attribute, types 49, 48 and 16 get 4 (NoArrow)
                // and type 62 gets 2 (ArrowEnd). Other types keep whatever the created object set.
                if (!isArrowType)
                {
                    switch (lineTypeId)
                    {
                        case 49:
                        case 48:
                        case 16:
                            drawline.ArrowType = 4;
                            break;
                        case 62:
                            drawline.ArrowType = 2;
                            break;
                    }
                }
                // When the node has no ExtendLine attribute, the listed types only set the local
                // value, which the two-point block at the end uses (49 gives StartAndEnd there).
                // All other types get ExtendLine 0.
                if (!isExtendLine)
                {
                    switch (lineTypeId)
                    {
                        case 49:
                            extendLineValue = 12;
                            break;
                        case 16:
                            extendLineValue = 32;
                            break;
                        case 48:
                            extendLineValue = 64;
                            break;
                        case 62:
                            extendLineValue = 32;
                            break;
                        case 54:
                            extendLineValue = 12;
                            break;
                        case 55:
                            extendLineValue = 3;
                            break;
                        default:
                            drawline.ExtendLine = 0;
                            break;
                    }
                }

                // Current visibility comes from the manager's shared state, separate from
                // XmlVisible, which holds the value saved in the file.
                drawline.IsVisible = DrawlineManager.GetInstance().IsVisibleState;
                var childNodes = lineNode.ChildNodes;
                var graphicsMulti = drawline as GraphicsMultiScaleLinesBase;
                if (graphicsMulti != null)
                {
                    // Every scale level is cleared first, so after loading only levels with a
                    // DynamicLineConfig child are checked. This matches the save, which writes
                    // only checked levels.
                    graphicsMulti.LineConfigs.ForEach(x =>
                    {
                        x.IsChecked = false;
                    });
                }

                // Three child element kinds are read: BasePoint, KeyPoint and DynamicLineConfig.
                // Any other child element is ignored and is not kept in ExtraProperty.
                foreach (var item in childNodes)
                {
                    var subNode = item as XmlNode;
                    string name = subNode.Name;
                    if (name == DrawlineConfigNames.BasePoint)
                    {
                        var attrBasePoint = subNode.Attributes;
                        if (attrBasePoint != null)
                        {
                            var keyPoint = new KeyPointData();
                            foreach (var subItem in attrBasePoint)
                            {
                                var keyPointNode = subItem as XmlNode;
                                if (keyPointNode != null)
                                {
                                    string keyName = keyPointNode.Name;
                                    string keyValue = keyPointNode.Value;
                                    if (keyName == DrawlineConfigNames.XTime)
                                    {
                                        // An empty or malformed time becomes default(DateTime)
                                        // instead of failing the line.
                                        keyPoint.RealTime = TryParseExactDateTime(keyValue);
                                    }
                                    else if (keyName == DrawlineConfigNames.YData)
                                    {
                                        double range;
                                        if (double.TryParse(keyValue, out range))
                                        {
                                            keyPoint.Price = range;
                                        }
                                    }
                                    else if (keyName == DrawlineConfigNames.OpenPrice)
                                    {
                                        double range;
                                        if (double.TryParse(keyValue, out range))
                                        {
                                            keyPoint.OpenPrice = range;
                                        }
                                    }
                                    else if(keyName == DrawlineConfigNames.FuQuanState)
                                    {
                                        // A point-level adjustment state overrides the line-level
                                        // one, and the last point read wins.
                                        if (!string.IsNullOrEmpty(keyValue))
                                        {
                                            drawline.FuquanState = keyValue;
                                        }
                                    }
                                    else
                                    {
                                        keyPoint.ExtraProperty[keyName] = keyValue;
                                    }
                                }
                            }
                            // A BasePoint element replaces any base point read earlier, including
                            // one marked inside a KeyPoint.
                            drawline.XmlBasePoint = keyPoint;
                        }
                    }
                    else if (name == DrawlineConfigNames.KeyPoint)
                    {
                        // A KeyPoint with IsBasePoint "1" becomes the base point instead of
                        // joining XmlPointData. The other key points keep their XML order, which
                        // the distance comparison at the end relies on.
                        bool isBasePoint = false;
                        var attrs = subNode.Attributes;
                        var keyPoint = new KeyPointData();

                        foreach (XmlNode subItem in attrs)
                        {
                            string keyName = subItem.Name;
                            string keyValue = subItem.Value;
                            if (keyName == DrawlineConfigNames.IsBasePoint)
                            {
                                if (keyValue.ToLower() == "1")
                                {
                                    isBasePoint = true;
                                }
                                else
                                {
                                    isBasePoint = false;
                                }
                            }
                            else if (keyName == DrawlineConfigNames.Distance)
                            {
                                int distance;
                                if (int.TryParse(keyValue, out distance))
                                {
                                    keyPoint.Distance = distance;
                                }
                            }
                            else if (keyName == DrawlineConfigNames.XTime)
                            {
                                keyPoint.RealTime = TryParseExactDateTime(keyValue);
                            }
                            else if (keyName == DrawlineConfigNames.YData)
                            {
                                double range;
                                if (double.TryParse(keyValue, out range))
                                {
                                    keyPoint.Price = range;
                                }
                            }
                            else if (keyName == DrawlineConfigNames.OpenPrice)
                            {
                                double range;
                                if (double.TryParse(keyValue, out range))
                                {
                                    keyPoint.OpenPrice = range;
                                }
                            }
                            else if (keyName == DrawlineConfigNames.FuQuanState)
                            {
                                if (!string.IsNullOrEmpty(keyValue))
                                {
                                    drawline.FuquanState = keyValue;
                                }
                            }
                            else
                            {
                                keyPoint.ExtraProperty[keyName] = keyValue;
                            }
                        }
                        if (isBasePoint)
                        {
                            drawline.XmlBasePoint = keyPoint;
                        }
                        else
                        {
                            drawline.XmlPointData.Add(keyPoint);
                        }
                    }
                    else if (name == DrawlineConfigNames.DynamicLineConfig)
                    {
                        if (drawline is GraphicsMultiScaleLinesBase)
                        {
                            var attrCongfig = subNode.Attributes;
                            // Each DynamicLineConfig child updates one scale level, chosen by its
                            // index attribute.
                            SetMultiLineConfig((GraphicsMultiScaleLinesBase)drawline, attrCongfig);
                        }
                    }
                }

                // Two-point conversion of the extend mode for types 49, 48, 16 and 62, tested on
                // the created object's ID. Type 48 with 64 keeps End, and 12 becomes StartAndEnd.
                // For 8 (Left), the point with the smaller Distance picks the end: first point 3,
                // second 7 gives Start, and equal distances give Start. For 4 (Right) the result
                // is mirrored. Any other value keeps the ExtendLine set earlier.
                if (drawline.ID == 49 || drawline.ID == 48 || drawline.ID == 16 || drawline.ID == 62)
                {
                    if (drawline.XmlPointData.Count == 2)
                    {
                        if (drawline.ID == 48 && extendLineValue == 64)
                        {
                            drawline.ExtendLine = 64;
                        }
                        else if (extendLineValue == 12)
                        {
                            drawline.ExtendLine = StartAndEnd;
                        }
                        else if (extendLineValue == 8)
                        {
                            if (drawline.XmlPointData[0].Distance < drawline.XmlPointData[1].Distance)
                            {
                                drawline.ExtendLine = Start;
                            }
                            else if (drawline.XmlPointData[0].Distance > drawline.XmlPointData[1].Distance)
                            {
                                drawline.ExtendLine = End;
                            }
                            else
                            {
                                drawline.ExtendLine = Start;
                            }
                        }
                        else if (extendLineValue == 4)
                        {
                            if (drawline.XmlPointData[0].Distance < drawline.XmlPointData[1].Distance)
                            {
                                drawline.ExtendLine = End;
                            }
                            else if (drawline.XmlPointData[0].Distance > drawline.XmlPointData[1].Distance)
                            {
                                drawline.ExtendLine = Start;
                            }
                            else
                            {
                                drawline.ExtendLine = End;
                            }
                        }
                    }
                }

                return drawline;
            }
            catch(Exception ex)
            {
                // Any exception, including one from path parsing, is logged and the line is
                // skipped by returning null.
                APMLogger.AddQuoteExceptionAndLocal(ex, "CreateGraphicsFromXml");
                return null;
            }

        }

        /// <summary>
        /// 设置多级别者画线工具的配置
        /// </summary>
        internal static void SetMultiLineConfig(GraphicsMultiScaleLinesBase graphicsMulti, XmlAttributeCollection scaleLineAttributes)
        {
            if (scaleLineAttributes == null)
            {
                return;
            }
            var indexNode = scaleLineAttributes.GetNamedItem(DrawlineConfigNames.DynamicLineIndex);
            int index;
            if (indexNode != null && int.TryParse(indexNode.Value, out index))
            {
                var lineConfig = graphicsMulti.GetLineConfig(index);
                if (lineConfig != null)
                {
                    // Opacity is accepted only after a non-empty brush key has appeared earlier in
                    // attribute order; otherwise the background opacity is forced to 0.
                    // SetDrawlineNodeValue writes the brush key before the opacity, so saved files
                    // meet this order.
                    bool isBackgroundBrushPropertySet = false;
                    foreach (var item in scaleLineAttributes)
                    {
                        var subNode = item as XmlNode;
                        string name = subNode.Name;
                        if (name == DrawlineConfigNames.DynamicLineScale)
                        {
                            double sffVal;
                            if (double.TryParse(subNode.Value, out sffVal))
                            {
                                lineConfig.Scale = sffVal;
                            }
                        }
                        else if (name == DrawlineConfigNames.DynamicLineIndex)
                        {
                            continue;
                        }
                        else if (name == DrawlineConfigNames.DynamicLineIsChecked)
                        {
                            if (subNode.Value.ToLower() == "1")
                            {
                                lineConfig.IsChecked = true;
                            }
                            else
                            {
                                lineConfig.IsChecked = false;
                            }
                        }
                        else if (name == DrawlineConfigNames.DynamicLineBackgroundBrushKey)
                        {
                            if (string.IsNullOrEmpty(subNode.Value))
                            {
                                //背景不显示
                                lineConfig.Opacity = 0;
                            }
                            else
                            {
                                isBackgroundBrushPropertySet = true;
                                lineConfig.Brushkey = subNode.Value;
                            }
                        }
                        else if (name == DrawlineConfigNames.DynamicLineBackgroundOpacity)
                        {
                            if (isBackgroundBrushPropertySet)
                            {
                                double sffVal;
                                if (double.TryParse(subNode.Value, out sffVal))
                                {
                                    lineConfig.Opacity = sffVal;
                                }
                            }
                            else
                            {
                                //背景不显示
                                lineConfig.Opacity = 0;
                            }
                        }
                        else
                        {
                            // Unknown level attributes are kept and written back by the save loop
                            // over item.ExtraProperty.
                            lineConfig.ExtraProperty[name] = subNode.Value;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 根据GraphicsBase对象设置相应的xml节点的属性值
        /// </summary>
        /// <param name="basicNode">xml节点</param>
        /// <param name="graphic">GraphicsBase对象</param>
        /// <param name="_newIDs">需要使用的PID</param>
        internal static bool SetDrawlineNodeValue(XmlDocument xmlDoc, XmlElement basicNode, GraphicsBase graphic, Stack<long> _newIDs)
        {
            try
            {
                bool ret = false;
                basicNode.SetAttribute(DrawlineConfigNames.LineType, graphic.ID.ToString());
                // A CloudID of -1 marks a line without an id. If the stack is null or empty, the
                // line stays at -1 and "-1" is written.
                if (graphic.CloudID == -1)
                {
                    if (_newIDs != null && _newIDs.Count > 0)
                    {
                        graphic.CloudID = _newIDs.Pop();
                        ret = true;
                    }
                }
                basicNode.SetAttribute(DrawlineConfigNames.CloudId, graphic.CloudID.ToString());
                // An empty LineName falls back to the graphic's Name, so a name is always written.
                if (string.IsNullOrEmpty(graphic.LineName))
                {
                    basicNode.SetAttribute(DrawlineConfigNames.LineName, graphic.Name);
                }
                else
                {
                    basicNode.SetAttribute(DrawlineConfigNames.LineName, graphic.LineName);
                }
                basicNode.SetAttribute(DrawlineConfigNames.IsCrossPeriodLine, graphic.IsCrossPeriodLine ? "1" : "0");
                if (!string.IsNullOrEmpty(graphic.SourcePeriodID))
                {
                    basicNode.SetAttribute(DrawlineConfigNames.SourcePeriodID, graphic.SourcePeriodID);
                }
                if (!string.IsNullOrEmpty(graphic.LastModifyPeriodID))
                {
                    basicNode.SetAttribute(DrawlineConfigNames.PeriodID, graphic.LastModifyPeriodID);
                }
                basicNode.SetAttribute(DrawlineConfigNames.LineThickness, graphic.LineThickness.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.IsLocked, graphic.Locked ? "1" : "0");
                basicNode.SetAttribute(DrawlineConfigNames.LineBrushKey, graphic.LineBrushKey);
                // Numbers are written with ToString() in the current culture and read back with
                // double.TryParse, also in the current culture.
                basicNode.SetAttribute(DrawlineConfigNames.LineOpacity, graphic.LineOpacity.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.DashLineType, graphic.DashLineType.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundVisible, graphic.BackgroundVisible ? "1" : "0");
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundBrushKey, graphic.BackgroundBrushKey);
                basicNode.SetAttribute(DrawlineConfigNames.BackgroundOpacity, graphic.BackgroundOpacity.ToString());
                basicNode.SetAttribute(DrawlineConfigNames.IsVisible, graphic.XmlVisible ? "1" : "0");
                if (graphic.IsShowTextMark != null)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsShowTextMark, graphic.IsShowTextMark.Value ? "1" : "0");
                }
                var extendLine = graphic.ExtendLine;
                // A zero or negative ExtendLine is written as "0", which loading turns into the
                // type's default extend mode.
                if (extendLine > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, extendLine.ToString());
                }
                else
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ExtendLine, "0");
                }

                var arrowType = graphic.ArrowType;
                // ArrowType is written only when positive; when it is missing, loading applies the
                // per-type default arrow.
                if (arrowType > 0)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.ArrowType, arrowType.ToString());
                }

                // Color is written only when the object colour is in use; otherwise the brush keys
                // decide the colour.
                if (graphic.UsingObjectColor)
                {
                    basicNode.SetAttribute("Color", HelperFunctions.ColorToInt(graphic.ObjectColor).ToString());
                }

                if (!string.IsNullOrEmpty(graphic.FuquanState))
                {
                    // A line-level adjustment state is saved only for cross-period lines,
                    // horizontal lines and profit/loss lines.
                    if (graphic.IsCrossPeriodLine ||
                        graphic is GraphicsHorizonLine ||
                        graphic is GraphicsProfitLossbase)
                    {
                        basicNode.SetAttribute(DrawlineConfigNames.FuQuanState, graphic.FuquanState.ToString());
                    }
                }

                //自由线
                if (graphic is GraphicsGraffitiLine)
                {
                    var graffiti = graphic as GraphicsGraffitiLine;
                    string pathString = graffiti.GraffitiPath.ToString();
                    basicNode.SetAttribute(DrawlineConfigNames.GraffitiPath, pathString);
                    basicNode.SetAttribute(DrawlineConfigNames.OriginXUnitWidth, graffiti.OriginXUnitWidth.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.OriginYUnitHeight, graffiti.OriginYUnitHeight.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.InitOverTurnState, graffiti.InitOverTurnState ? "1" : "0");
                }

                //文本相关
                if (graphic is GraphicsTextBase)
                {
                    var text = graphic as GraphicsTextBase;
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontFamilyName, text.TextFontFamilyName);
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontBrushKey, text.TextFontBrushKey);
                    basicNode.SetAttribute(DrawlineConfigNames.TextContent, text.TextContent);
                    basicNode.SetAttribute(DrawlineConfigNames.TextBold, text.TextBold ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextUnderline, text.TextUnderline ? "1" : "0");
                    basicNode.SetAttribute(DrawlineConfigNames.TextFontSize, text.TextFontSize.ToString());
                    basicNode.SetAttribute(DrawlineConfigNames.TextBorderVisible, text.BorderVisible ? "1" : "0");
                    // Only plain text and callout lines store TextMaxLength; other text lines are
                    // reloaded without it.
                    if (graphic is GraphicsText || graphic is GraphicsCallout)
                    {
                        basicNode.SetAttribute(DrawlineConfigNames.TextMaxLength, text.TextMaxLength.ToString());
                    }
                }

                if (graphic is GraphicsProfitLossbase)
                {
                    basicNode.SetAttribute(DrawlineConfigNames.IsPercentageMode, ((GraphicsProfitLossbase)graphic).IsPercentageMode ? "1" : "0");
                }

                //扩展属性
                foreach (var item in graphic.ExtraProperty)
                {
                    // Extra properties are written after the known ones, and SetAttribute replaces
                    // existing attributes, so an extra entry with a known name would overwrite
                    // that value.
                    basicNode.SetAttribute(item.Key, item.Value);
                }

                //动画线
                if (graphic is GraphicsMultiScaleLinesBase)
                {
                    // Only checked levels are written, so IsChecked is always "1". Unchecked
                    // levels are rebuilt as unchecked on load.
                    var line = graphic as GraphicsMultiScaleLinesBase;
                    foreach (var item in line.LineConfigs)
                    {
                        if (item.IsChecked)
                        {
                            XmlElement xmlElement = xmlDoc.CreateElement(DrawlineConfigNames.DynamicLineConfig);
                            basicNode.AppendChild(xmlElement);
                            xmlElement.SetAttribute(DrawlineConfigNames.DynamicLineIndex, item.Index.ToString());
                            xmlElement.SetAttribute(DrawlineConfigNames.DynamicLineIsChecked, "1");
                            xmlElement.SetAttribute(DrawlineConfigNames.DynamicLineScale, item.Scale.ToString());
                            xmlElement.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundBrushKey, item.Brushkey.ToString());
                            xmlElement.SetAttribute(DrawlineConfigNames.DynamicLineBackgroundOpacity, item.Opacity.ToString());
                            foreach (var subItem in item.ExtraProperty)
                            {
                                xmlElement.SetAttribute(subItem.Key, subItem.Value);
                            }
                        }
                    }
                }

                if (graphic.XmlBasePoint != null)
                {
                    // The base point stores its time, open price and extras, but not Price. A NaN
                    // open price is written as an empty string, which fails to parse on load and
                    // so leaves the value unset.
                    XmlElement subElement = xmlDoc.CreateElement(DrawlineConfigNames.BasePoint);
                    basicNode.AppendChild(subElement);
                    string xTime = graphic.XmlBasePoint.RealTime.ToString("yyyyMMddHHmmss");
                    subElement.SetAttribute(DrawlineConfigNames.XTime, xTime);
                    string ydata = string.Empty;
                    if (!double.IsNaN(graphic.XmlBasePoint.OpenPrice))
                    {
                        ydata = graphic.XmlBasePoint.OpenPrice.ToString();
                    }
                    subElement.SetAttribute(DrawlineConfigNames.OpenPrice, ydata);
                    //扩展属性
                    foreach (var item in graphic.XmlBasePoint.ExtraProperty)
                    {
                        subElement.SetAttribute(item.Key, item.Value);
                    }
                }

                foreach (var item in graphic.XmlPointData)
                {
                    XmlElement subElement = xmlDoc.CreateElement(DrawlineConfigNames.KeyPoint);
                    basicNode.AppendChild(subElement);
                    // Times are written with second precision, matching the 14-character branch of
                    // TryParseExactDateTime.
                    string xTime = item.RealTime.ToString("yyyyMMddHHmmss");
                    subElement.SetAttribute(DrawlineConfigNames.XTime, xTime);
                    subElement.SetAttribute(DrawlineConfigNames.Distance, item.Distance.ToString());
                    // The reader has no branch for YDataType, so on load this value goes into the
                    // point's ExtraProperty. On the next save it is written here and then
                    // rewritten by the extra-property loop with the value that was read.
                    subElement.SetAttribute(DrawlineConfigNames.YDataType, "20480");
                    string ydata = string.Empty;
                    if (!double.IsNaN(item.Price))
                    {
                        ydata = item.Price.ToString();
                    }
                    subElement.SetAttribute(DrawlineConfigNames.YData, ydata);
                    string openPrice = string.Empty;
                    if (!double.IsNaN(item.OpenPrice))
                    {
                        openPrice = item.OpenPrice.ToString();
                    }
                    subElement.SetAttribute(DrawlineConfigNames.OpenPrice, openPrice);
                    //扩展属性
                    foreach (var subItem in item.ExtraProperty)
                    {
                        subElement.SetAttribute(subItem.Key, subItem.Value);
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SetDrawlineNodeValue");
                return false;
            }
        }

        /// <summary>
        /// 字符转换为时间
        /// </summary>
        internal static DateTime TryParseExactDateTime(string time)
        {
            DateTime dt;
            try
            {
                if (string.IsNullOrEmpty(time))
                {
                    dt = default(DateTime);
                }
                else
                {
                    if (time.Length == 8)
                    {
                        string year = time.Substring(0, 4);
                        string month = time.Substring(4, 2);
                        string day = time.Substring(6, 2);
                        dt = new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day));
                    }
                    else if (time.Length > 8 && time.Length < 13)
                    {
                        string year = time.Substring(0, 4);
                        string month = time.Substring(4, 2);
                        string day = time.Substring(6, 2);
                        string hour = time.Substring(8, 2);
                        string minute = time.Substring(10, 2);
                        dt = new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(minute), 0);
                    }
                    else if (time.Length > 12)
                    {
                        string year = time.Substring(0, 4);
                        string month = time.Substring(4, 2);
                        string day = time.Substring(6, 2);
                        string hour = time.Substring(8, 2);
                        string minute = time.Substring(10, 2);
                        string second = time.Substring(12, 2);
                        dt = new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day), Convert.ToInt16(hour), Convert.ToInt16(minute), Convert.ToInt16(second));
                    }
                    else
                    {
                        dt = default(DateTime);
                    }

                }
            }
            catch
            {
                dt = default(DateTime);
            }

            return dt;
        }

        public static bool ShowNotifyBox(string content, string okContent, string cancelContent, Window ownerWindow)
        {
            // Owner ties the modal dialog to the given window; ShowDialog blocks until the dialog
            // closes.
            var dialog = new Weldalio.UI.StandardWindows.DialogWindow
            {
                ContentText = content,
                LeftButtonText = okContent,
                RightButtonText = cancelContent,
                Owner = ownerWindow
            };
            var dialogResult = dialog.ShowDialog();
            // Confirmation is the left-hand button, which shows okContent. Any other result,
            // including closing the dialog, returns false.
            if (dialogResult == Weldalio.UI.StandardWindows.StandardDialogResult.Left)
            {
                return true;
            }
            return false;
        }
    }
}
