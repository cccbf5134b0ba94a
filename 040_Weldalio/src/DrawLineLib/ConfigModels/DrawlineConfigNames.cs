namespace Weldalio.DrawLineLib.ConfigModels
{
    /// <summary>
    /// type DrawlineConfigNames
    /// </summary>
    public static class DrawlineConfigNames
    {
        /// <summary>
        /// The tool bar button 2.
        /// </summary>
        public static readonly string ToolBarBtn2 = "ToolBarBtn2";


        /// <summary>
        /// The lianxu.
        /// </summary>
        public static readonly string lianxu = "lianxu";

        /// <summary>
        /// The cixi.
        /// </summary>
        public static readonly string cixi = "cixi";

        /// <summary>
        /// The crossperioddrawline name.
        /// </summary>
        public static readonly string crossperioddrawline = "crossperioddrawline";

        /// <summary>
        /// The hide drawline.
        /// </summary>
        public static readonly string visible = "visible";

        /// <summary>
        /// Gets or sets DrawLine
        /// </summary>DrawLine
        public static readonly string DrawLine = "DrawLine";

        /// <summary>
        /// Gets or sets LineType
        /// </summary>LineType
        public static readonly string LineType = "LineType";

        /// <summary>
        /// Gets or sets CloudId
        /// </summary>CloudId
        public static readonly string CloudId = "ID";

        /// <summary>
        /// Gets or sets IsCrossPeriodLine
        /// </summary>IsCrossPeriodLine
        public static readonly string IsCrossPeriodLine = "IsCrossPeriod";

        /// <summary>
        /// Gets or sets PeriodID
        /// </summary>PeriodID
        public static readonly string PeriodID = "PeriodID";

        /// <summary>
        /// Gets or sets LineName
        /// </summary>LineName
        public static readonly string LineName = "LineName";

        /// <summary>
        /// Gets or sets LineThickness
        /// </summary>LineThickness
        public static readonly string LineThickness = "Width";

        /// <summary>
        /// Gets or sets IsLocked
        /// </summary>IsLocked
        public static readonly string IsLocked = "IsLocked";



        /// <summary>
        /// Gets or sets LineBrushKey
        /// </summary>LineBrushKey
        public static readonly string LineBrushKey = "LineColor";

        /// <summary>
        /// Gets or sets LineOpacity
        /// </summary>LineOpacity
        public static readonly string LineOpacity = "LineOpacity";

        /// <summary>
        /// Gets or sets DashLineType
        /// </summary>DashLineType
        public static readonly string DashLineType = "DWStyle";

        /// <summary>
        /// Gets or sets BackgroundVisible
        /// </summary>BackgroundVisible
        public static readonly string BackgroundVisible = "BKShow";

        /// <summary>
        /// Gets or sets BackgroundBrushKey
        /// </summary>BackgroundBrushKey
        public static readonly string BackgroundBrushKey = "BKColor";

        /// <summary>
        /// Gets or sets BackgroundOpacity
        /// </summary>BackgroundOpacity
        public static readonly string BackgroundOpacity = "BKOpacity";

        /// <summary>
        /// Gets or sets IsVisible
        /// </summary>IsVisible
        public static readonly string IsVisible = "Show";

        /// <summary>
        /// Gets or sets IsShowTextMark
        /// </summary>IsShowTextMark
        public static readonly string IsShowTextMark = "MarkShow";

        /// <summary>
        /// Gets or sets ExtendLine
        /// </summary>ExtendLine
        public static readonly string ExtendLine = "ExtLine";

        /// <summary>
        /// Gets or sets ArrowType
        /// </summary>ArrowType
        public static readonly string ArrowType = "ArrowType";

        /// <summary>
        /// Gets or sets GraffitiPath
        /// </summary>GraffitiPath
        public static readonly string GraffitiPath = "GraffitiPath";

        /// <summary>
        /// Gets or sets OriginXUnitWidth
        /// </summary>OriginXUnitWidth
        public static readonly string OriginXUnitWidth = "XUintW";

        /// <summary>
        /// Gets or sets OriginYUnitHeight
        /// </summary>OriginYUnitHeight
        public static readonly string OriginYUnitHeight = "YUnitH";

        /// <summary>
        /// Gets or sets InitOverTurnState
        /// </summary>InitOverTurnState
        public static readonly string InitOverTurnState = "IsFlip";

        /// <summary>
        /// Gets or sets TextFontFamilyName
        /// </summary>TextFontFamilyName
        public static readonly string TextFontFamilyName = "WordName";

        /// <summary>
        /// Gets or sets TextFontBrushKey
        /// </summary>TextFontBrushKey
        public static readonly string TextFontBrushKey = "WordClr";

        /// <summary>
        /// Gets or sets TextFontSize
        /// </summary>TextFontSize
        public static readonly string TextFontSize = "WordSize";

        /// <summary>
        /// Gets or sets TextContent
        /// </summary>TextContent
        public static readonly string TextContent = "TextContent";

        /// <summary>
        /// Gets or sets TextBold
        /// </summary>TextBold
        public static readonly string TextBold = "IsBold";

        /// <summary>
        /// Gets or sets TextUnderline
        /// </summary>TextUnderline
        public static readonly string TextUnderline = "IsUnderline";

        /// <summary>
        /// Gets or sets TextBorderVisible
        /// </summary>TextBorderVisible
        public static readonly string TextBorderVisible = "BorderShow";

        /// <summary>
        /// Gets or sets TextMaxLength
        /// </summary>TextMaxLength
        public static readonly string TextMaxLength = "TextMaxLength";

        /// <summary>
        /// Gets or sets DynamicLineConfig
        /// </summary>DynamicLineConfig
        public static readonly string DynamicLineConfig = "CustomConfig";

        /// <summary>
        /// Gets or sets DynamicLineIndex
        /// </summary>DynamicLineIndex
        public static readonly string DynamicLineIndex = "Index";

        /// <summary>
        /// Gets or sets DynamicLineScale
        /// </summary>DynamicLineScale
        public static readonly string DynamicLineScale = "Scale";

        /// <summary>
        /// Gets or sets DynamicLineBackgroundBrushKey
        /// </summary>DynamicLineBackgroundBrushKey
        public static readonly string DynamicLineBackgroundBrushKey = "BKColor";

        /// <summary>
        /// Gets or sets DynamicLineIsChecked
        /// </summary>DynamicLineIsChecked
        public static readonly string DynamicLineIsChecked = "IsChecked";

        /// <summary>
        /// Gets or sets DynamicLineBackgroundOpacity
        /// </summary>DynamicLineBackgroundOpacity
        public static readonly string DynamicLineBackgroundOpacity = "BKOpacity";

        /// <summary>
        /// Gets or sets KeyPoint
        /// </summary>KeyPoint
        public static readonly string KeyPoint = "KeyPoint";

        /// <summary>
        /// Gets or sets XTime
        /// </summary>XTime
        public static readonly string XTime = "XTime";

        /// <summary>
        /// Gets or sets Distance
        /// </summary>Distance
        public static readonly string Distance = "Distance";

        /// <summary>
        /// Gets or sets YDataType
        /// </summary>YDataType
        public static readonly string YDataType = "YDataType";

        /// <summary>
        /// Gets or sets YData
        /// </summary>YData
        public static readonly string YData = "YData";

        /// <summary>
        /// Gets or sets OpenPrice
        /// </summary>OpenPrice
        public static readonly string OpenPrice = "OpenPrice";

        /// <summary>
        /// Gets or sets FuQuan
        /// </summary>FuQuan
        public static readonly string FuQuanState = "FuQuan";

        /// <summary>
        /// Gets or sets IsBasePoint
        /// </summary>IsBasePoint
        public static string IsBasePoint = "IsBasePt";

        /// <summary>
        /// Gets or sets BasePoint
        /// </summary>BasePoint
        public static string BasePoint = "BasePoint";

        /// <summary>
        /// Gets or sets IsPercentageMode
        /// </summary>IsPercentageMode
        public static readonly string IsPercentageMode = "IsPercentMode";

        /// <summary>
        /// Gets or sets DrawLineHoverToolWindowPosition
        /// </summary>DrawLineHoverToolWindowPosition
        public static string DrawLineHoverToolWindowPosition = "DrawLineHoverToolWindowPosition";

        /// <summary>
        /// Gets or sets CrossPeridFileName
        /// </summary>CrossPeridFileName
        public static string CrossPeridFileName = "crossperiod";


        /// <summary>
        /// Gets or sets IsNewTypeFib
        /// </summary>IsNewTypeFib
        public static readonly string IsNewTypeFib = "IsNewFib";
    }
}
