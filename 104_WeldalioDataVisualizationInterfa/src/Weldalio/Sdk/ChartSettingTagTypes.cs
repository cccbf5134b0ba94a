namespace Weldalio.Sdk
{
    // The second part of a chart-settings control's Tag ("ChartConfigEunm name,number"), which
    // 016's ChartSettingControl compares with these members' numbers to pick the ChartShowConfig
    // value a colour, line or source picker shows and sets. No file gives their numbers: they
    // count from 0 in the order the panel names them (the panel's XAML, which writes the Tags,
    // was not shipped).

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
        AverageKLineBodyRiseBrushSetting,
        AverageKLineBodyFallBrushSetting,
        AverageKLineBorderRisePenSetting,
        AverageKLineBorderFallPenSetting,
        AverageKLineLineRisePenSetting,
        AverageKLineLineFallPenSetting,
        SolidKLineBodyRiseBrushSetting,
        SolidKLineBodyFallBrushSetting,
        SolidKLineBorderRisePenSetting,
        SolidKLineBorderFallPenSetting,
        SolidKLineLineRisePenSetting,
        SolidKLineLineFallPenSetting,
        TowerKLineLineRisePenSetting,
        TowerKLineBodyFallBrushSetting,
        TowerKLineBorderRisePenSetting,
        TowerKLineBorderFallPenSetting,
        AreaMapLineSetting,
        BaseLineMapBaselineTopLineSetting,
        BaseLineMapBaselineBottomLineSetting,
        AreaSourceSetting,
        BaseLineMapSourceSetting,
        LinearMapSourceSetting,
        LinearTypeSetting
    }

    /// <summary>
    /// The K-line colour a colour-only picker of the KLineParameter setting sets.
    /// </summary>
    public enum ColorChildType
    {
        KlinecolorLine,
        KlineBorderFall,
        AreaShadowColor,
        TopShadowColor,
        BottomShadowColor,
        BaselineColor,
        DowningFilling,
        KLineEmptyBorder,
        DownBorder,
        CenterLine,
        DroppedCenterLine,
        RisingMedium,
        RisingExcel,
        BuyingMarker,
        SellingMark,
        TopShadowLinesColor,
        BottomShadowLineColor,
        LineColor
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
