namespace Weldalio.Sdk
{
    // The second part of a chart-settings control's Tag ("ChartConfigEunm name,number"), which
    // 016's ChartSettingControl compares with these members' numbers to pick the ChartShowConfig
    // value a colour, line or source picker shows and sets. They
    // count from 0 in the order the panel names them, save where one picker stands for several
    // names (its init and its change handler read one Tag; noted at each).

    /// <summary>
    /// The K-line parameter a picker of the KLine setting stands for (KLineParameter's chart types).
    /// </summary>
    public enum WarehouseKLineTypeParamList
    {
        AmericanLineRiseSetting,
        AmericanLineFallSetting,
        AreaMapAreaFillColorSetting,
        BaseLineMapBaselineTopFillColorSetting,
        BaseLineMapBaselineBottomFillColorSetting,
        BaseLineMapBaselinePenSetting,
        NormalKLineBodyRiseBrushSetting,
        NormalKLineBodyFallBrushSetting,
        NormalKLineBorderRisePenSetting,
        NormalKLineBorderFallPenSetting,
        NormalKLineLineRisePenSetting,
        NormalKLineLineFallPenSetting,
        // The candle styles share the panel's one set of pickers (ColumnarKLinePanel), so each
        // style's picker is the normal style's; the tower style's rise picker is the body's.
        AverageKLineBodyRiseBrushSetting = NormalKLineBodyRiseBrushSetting,
        AverageKLineBodyFallBrushSetting = NormalKLineBodyFallBrushSetting,
        AverageKLineBorderRisePenSetting = NormalKLineBorderRisePenSetting,
        AverageKLineBorderFallPenSetting = NormalKLineBorderFallPenSetting,
        AverageKLineLineRisePenSetting = NormalKLineLineRisePenSetting,
        AverageKLineLineFallPenSetting = NormalKLineLineFallPenSetting,
        SolidKLineBodyRiseBrushSetting = NormalKLineBodyRiseBrushSetting,
        SolidKLineBodyFallBrushSetting = NormalKLineBodyFallBrushSetting,
        SolidKLineBorderRisePenSetting = NormalKLineBorderRisePenSetting,
        SolidKLineBorderFallPenSetting = NormalKLineBorderFallPenSetting,
        SolidKLineLineRisePenSetting = NormalKLineLineRisePenSetting,
        SolidKLineLineFallPenSetting = NormalKLineLineFallPenSetting,
        TowerKLineLineRisePenSetting = NormalKLineBodyRiseBrushSetting,
        TowerKLineBodyFallBrushSetting = NormalKLineBodyFallBrushSetting,
        TowerKLineBorderRisePenSetting = NormalKLineBorderRisePenSetting,
        TowerKLineBorderFallPenSetting = NormalKLineBorderFallPenSetting,
        AreaMapLineSetting = NormalKLineLineFallPenSetting + 1,
        BaseLineMapBaselineTopLineSetting,
        BaseLineMapBaselineBottomLineSetting,
        // A source combo box's change handler reads the same Tag against ChartConfigEunm's names.
        AreaSourceSetting = (int)ChartConfigEunm.AreaLine,
        BaseLineMapSourceSetting = (int)ChartConfigEunm.BaseLine,
        LinearMapSourceSetting = (int)ChartConfigEunm.LineChart,
        LinearTypeSetting = (int)ChartConfigEunm.LinearLine
    }

    /// <summary>
    /// The K-line colour a colour-only picker of the KLineParameter setting sets.
    /// </summary>
    public enum ColorChildType
    {
        // A picker's change handler reads the Tag that its init read against
        // WarehouseKLineTypeParamList (or LabelColor), so each colour has that member's number.
        KlinecolorLine = (int)WarehouseKLineTypeParamList.AmericanLineRiseSetting,
        KlineBorderFall = (int)WarehouseKLineTypeParamList.AmericanLineFallSetting,
        AreaShadowColor = (int)WarehouseKLineTypeParamList.AreaMapAreaFillColorSetting,
        TopShadowColor = (int)WarehouseKLineTypeParamList.BaseLineMapBaselineTopFillColorSetting,
        BottomShadowColor = (int)WarehouseKLineTypeParamList.BaseLineMapBaselineBottomFillColorSetting,
        BaselineColor = (int)WarehouseKLineTypeParamList.BaseLineMapBaselinePenSetting,
        DowningFilling = (int)WarehouseKLineTypeParamList.NormalKLineBodyFallBrushSetting,
        KLineEmptyBorder = (int)WarehouseKLineTypeParamList.NormalKLineBorderRisePenSetting,
        DownBorder = (int)WarehouseKLineTypeParamList.NormalKLineBorderFallPenSetting,
        CenterLine = (int)WarehouseKLineTypeParamList.NormalKLineLineRisePenSetting,
        DroppedCenterLine = (int)WarehouseKLineTypeParamList.NormalKLineLineFallPenSetting,
        RisingMedium = (int)WarehouseKLineTypeParamList.NormalKLineBodyRiseBrushSetting,
        RisingExcel = (int)WarehouseKLineTypeParamList.NormalKLineBodyRiseBrushSetting,
        BuyingMarker = (int)LabelColor.buyColor,
        SellingMark = (int)LabelColor.sellColor,
        TopShadowLinesColor = (int)WarehouseKLineTypeParamList.BaseLineMapBaselineTopLineSetting,
        BottomShadowLineColor = (int)WarehouseKLineTypeParamList.BaseLineMapBaselineBottomLineSetting,
        LineColor = (int)WarehouseKLineTypeParamList.AreaMapLineSetting
    }

    /// <summary>
    /// The K-line element brush a picker of the KTypeElementPen setting shows.
    /// </summary>
    public enum EunmKTypeElementBrush
    {
        RisePenOfBaseLine,
        FallPenOfBaseLine,
        AreaFillColor,
        BaselineTopFillColor,
        BaselineBottomFillColor,
        BaselinePen,
        BodyRiseBrush,
        BodyFallBrush,
        BorderRisePen,
        BorderFallPen,
        LineRisePen,
        LineFallPen
    }

    /// <summary>
    /// The line (colour and thickness) a picker of the KTypeElementPen setting shows.
    /// </summary>
    public enum EunmColorAndLineBrush
    {
        BorderLine,
        baselineTopLinePen,
        baselineBottomLinePen
    }

    /// <summary>
    /// The buy or the sell brush of BuySellLabelSetting (the BuySellTitlePen setting's pickers).
    /// </summary>
    public enum EunmBuySellBrush
    {
        BuyBrushKey,
        SellBrushKey
    }

    /// <summary>
    /// The buy or the sell brush of BuySellLabelSetting (the BuySellLabelSet setting's pickers).
    /// </summary>
    public enum LabelColor
    {
        buyColor,
        sellColor
    }

    /// <summary>
    /// ChartShowConfig.CoordinateSwitch: the K-line axis shows real prices, percentages or a
    /// logarithmic scale (the panel reads KLineLeft/RightAxisShow's Real, Percentage and Logarithm
    /// values for 0, 1 and 2).
    /// </summary>
    public enum CoordinateAxisEnum
    {
        RealAxis = 0,
        PercentageAxis = 1,
        LogarithmAxis = 2
    }

    /// <summary>
    /// LatestMarkedPrice.LatestMarkedPriceStyle as the panel reads it: the corner marker alone
    /// hides the line's colour and style rows, the level line shows them (LastTagType's values).
    /// </summary>
    public enum LatestMarkedPriceEnum
    {
        Hide = LastTagType.RightCornerMarker,
        Show = LastTagType.LevelLine
    }
}
