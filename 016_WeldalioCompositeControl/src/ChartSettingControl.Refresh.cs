/*
 * Loads the current chart display settings from ChartConfigManager.ChartShowConfig into four kinds
 * of settings buttons: colour, opacity and thickness buttons; colour-only buttons; colour and
 * thickness buttons; and line-type buttons. Each button's Tag names its configuration entry. The
 * first comma-separated segment is a ChartConfigEunm member name, and an optional second segment
 * holds an integer that picks a sub-element. Every refresh method detaches the button's change
 * handlers, copies the configured values onto the button, and then re-attaches the handlers. When
 * isReset is true, it also calls ChartConfigManager.ExecuteEvent for the parsed entry. Parse
 * failures and lookup failures are swallowed, and the button keeps whatever values it already had.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using ChartConfigEunm = Weldalio.Sdk.ChartConfigEunm;
using Weldalio.Sdk;
using Weldalio.UI;
using UserControl = System.Windows.Controls.UserControl;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable, INewThemeColorChangedInterface
    {
        #region 颜色画笔刷新
        /// <summary>
        /// 按配置刷新颜色画笔按键
        /// </summary>
        /// <param name="pc"></param>
        /// <param name="isReset"></param>
        private void RefreshPaletteControl(ColorOpacityThicknessButton pc, bool isReset)
        {
            // Detach the three change handlers before writing the configured values. If setting
            // BrushKey, LineThickness or BrushOpacity raises the matching event, these assignments
            // then do not reach the handlers as if the user had edited them. Removing a handler
            // that is not attached does nothing, so the remove-then-add pair leaves exactly one
            // subscription however often this method runs.
            pc.BrushKeyChangedEvent -= PaletteControl_BrushKeyChanged;
            pc.OpacityChangedEvent -= PaletteControl_OpacityChanged;
            pc.LineThicknessChangedEvent -= PaletteControl_LineThicknessChanged;
            // A button without a Tag is not tied to any entry. Nothing is assigned and
            // ExecuteEvent is not called, but the handlers below are still re-attached.
            if (pc.Tag != null)
            {
                // The empty catch keeps a bad Tag or a failing configuration lookup from escaping
                // this method. Values assigned before the exception stay on the button, and the
                // handlers are re-attached after the try block either way.
                try
                {
                    // Only the first comma segment is parsed, so a Tag of "ClosingPen" and a Tag
                    // of "ClosingPen,2" both give ClosingPen. A segment that is not a member name
                    // makes Enum.Parse throw, and control jumps to the catch with nothing
                    // assigned.
                    ChartConfigEunm chart = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), pc.Tag.ToString().Split(',')[0]);
                    // Each case copies the same three values (brush key, line thickness and
                    // opacity) from one configuration entry. The mapping is one-to-one, for
                    // example ClosingPen reads CloseingPrice and CloseoutPen reads
                    // HanfingSingleLine. A member with no case here leaves the button unchanged,
                    // but it still reaches the isReset check.
                    switch (chart)
                    {
                        case ChartConfigEunm.SightLinePen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.Crosshairs.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.Crosshairs.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.Crosshairs.Opacity;
                            break;
                        case ChartConfigEunm.SwitchPointPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.Opacity;
                            break;
                        case ChartConfigEunm.ClosingPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.CloseingPrice.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.CloseingPrice.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.CloseingPrice.Opacity;
                            break;
                        case ChartConfigEunm.StopPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.PriceRiseLimit.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.PriceRiseLimit.Opacity;
                            break;
                        case ChartConfigEunm.DropLimitPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.PriceDropLimit.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.PriceDropLimit.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.PriceDropLimit.Opacity;
                            break;
                        case ChartConfigEunm.TrendLinePen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.TrendLine.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.TrendLine.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.TrendLine.Opacity;
                            break;
                        case ChartConfigEunm.CloseoutPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLine.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLine.Opacity;
                            break;
                        // The SellShort and CloseOut variants of CloseoutPen and ConditionSheet
                        // have their own configuration entries, so each Tag value must name the
                        // exact variant to show its own values.
                        case ChartConfigEunm.CloseoutPen_SellShort:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.Opacity;
                            break;
                        case ChartConfigEunm.CloseoutPen_CloseOut:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.Opacity;
                            break;
                        case ChartConfigEunm.OrderPricePen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.OrderPriceLine.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.OrderPriceLine.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.OrderPriceLine.Opacity;
                            break;
                        case ChartConfigEunm.CostPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.CostLine.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.CostLine.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.CostLine.Opacity;
                            break;
                        case ChartConfigEunm.StopProfinPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.StopProfit.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.StopProfit.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.StopProfit.Opacity;
                            break;
                        case ChartConfigEunm.StopLossPen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.StopLoss.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.StopLoss.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.StopLoss.Opacity;
                            break;
                        case ChartConfigEunm.ConditionSheet:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheet.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheet.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheet.Opacity;
                            break;
                        case ChartConfigEunm.ConditionSheet_SellShort:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.Opacity;
                            break;
                        case ChartConfigEunm.ConditionSheet_CloseOut:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.Opacity;
                            break;
                        case ChartConfigEunm.ConditionSheet_Reverse:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.Opacity;
                            break;
                        case ChartConfigEunm.TrendLatestPriceLinePen:
                            pc.BrushKey = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.BrushKey;
                            pc.LineThickness = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineThickness;
                            pc.BrushOpacity = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.Opacity;
                            break;
                    }
                    // The reset path calls ExecuteEvent only after the values above have been
                    // copied without an exception. It is called for any parsed member, including
                    // members with no case in the switch.
                    if (isReset)
                    {
                        ChartConfigManager.ExecuteEvent(chart);
                    }
                }
                catch
                {
                }
            }
            // Re-attach the handlers only after all assignments are done, so later user changes on
            // this button reach PaletteControl_BrushKeyChanged and the other two handlers again.
            pc.BrushKeyChangedEvent += PaletteControl_BrushKeyChanged;
            pc.OpacityChangedEvent += PaletteControl_OpacityChanged;
            pc.LineThicknessChangedEvent += PaletteControl_LineThicknessChanged;
        }
        #endregion

        #region 颜色刷刷新
        /// <summary>
        /// 按配置刷新颜色刷按键
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="isReset"></param>
        private void RefreshSelectColorControl(ColorOnlyButton cs, bool isReset)
        {
            // The colour-only button has just one change event. It is detached while BrushKey is
            // loaded from configuration and re-attached at the end of the method.
            cs.BrushKeyChangedEvent -= SelectColorControl_BrushKeyChanged;
            // As with the palette button, a null Tag skips the lookup and the reset, but the
            // handler is still re-attached.
            if (cs.Tag != null)
            {
                try
                {
                    // The enum is parsed from the first segment. The full split below is kept so
                    // that case branches can read the optional second segment, which selects a
                    // sub-element such as a rise or fall colour.
                    ChartConfigEunm chart = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cs.Tag.ToString().Split(',')[0]);
                    string[] tags = cs.Tag.ToString().Split(',');
                    switch (chart)
                    {
                        // KTypeElementPen covers many chart-element colours, and the second Tag
                        // segment decides which one is meant. That segment is compared as text
                        // with the decimal form of an EunmKTypeElementBrush value. For example, a
                        // Tag of "KTypeElementPen," followed by the integer value of BaselinePen
                        // loads BaseLineMap.BaselinePen.
                        case ChartConfigEunm.KTypeElementPen:
                            // When the Tag has no second segment, ee matches none of the integer
                            // strings below, so BrushKey is left as it was.
                            var ee = tags.Length > 1 ? tags[1] : "";
                            // The first six tests do not depend on the current chart type. A
                            // baseline, area-fill or baseline-fill key is loaded even when
                            // KLineTypeName names another chart style.
                            if (ee == ((int)EunmKTypeElementBrush.RisePenOfBaseLine).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.RisePen;
                            }
                            else if (ee == ((int)EunmKTypeElementBrush.FallPenOfBaseLine).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine.FallPen;
                            }
                            else if (ee == ((int)EunmKTypeElementBrush.AreaFillColor).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.AreaFillColor;
                            }
                            else if (ee == ((int)EunmKTypeElementBrush.BaselineTopFillColor).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineTopFillColor;
                            }
                            else if (ee == ((int)EunmKTypeElementBrush.BaselineBottomFillColor).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineBottomFillColor;
                            }
                            else if (ee == ((int)EunmKTypeElementBrush.BaselinePen).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselinePen;
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                     Weldalio.DataVisualization.Interface.KLineType.NormalKLine.ToString())
                            {
                                // Within the NormalKLine style, each of the six body, border and
                                // line sub-elements maps to its own value. An unrecognised
                                // sub-element value falls through every test without any
                                // assignment.
                                if (ee == ((int)EunmKTypeElementBrush.BodyRiseBrush).ToString())
                                {
                                    cs.BrushKey = BrushKeys.Red6;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BodyFallBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BodyFallBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.BorderFallPen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.LineRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine.LineFallPen;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                     Weldalio.DataVisualization.Interface.KLineType.AverageKLine.ToString())
                            {
                                if (ee == ((int)EunmKTypeElementBrush.BodyRiseBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BodyRiseBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BodyFallBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BodyFallBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BorderRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.BorderFallPen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.LineRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine.LineFallPen;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                     Weldalio.DataVisualization.Interface.KLineType.SolidKLine.ToString())
                            {
                                if (ee == ((int)EunmKTypeElementBrush.BodyRiseBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BodyRiseBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BodyFallBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BodyFallBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BorderRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.BorderFallPen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.LineRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.LineFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine.LineFallPen;
                                }
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                     Weldalio.DataVisualization.Interface.KLineType.Tower.ToString())
                            {
                                if (ee == ((int)EunmKTypeElementBrush.BodyRiseBrush).ToString())
                                {
                                    cs.BrushKey = BrushKeys.Red6;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BodyFallBrush).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BodyFallBrush;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderRisePen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BorderRisePen;
                                }
                                else if (ee == ((int)EunmKTypeElementBrush.BorderFallPen).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine.BorderFallPen;
                                }
                            }
                            break;
                        // The axis, countdown and latest-price label entries each have a single
                        // colour, so these cases ignore any second Tag segment.
                        case ChartConfigEunm.VEunmDirectionPen:
                            cs.BrushKey = ChartConfigManager.ChartShowConfig.VerticalAxisCoordinates.BrushKey;
                            break;
                        case ChartConfigEunm.HLineDirectionPen:
                            cs.BrushKey = ChartConfigManager.ChartShowConfig.HorizontalAxisCoordinates.BrushKey;
                            break;
                        case ChartConfigEunm.CountdownPen:
                            cs.BrushKey = ChartConfigManager.ChartShowConfig.CountDown.BrushKey;
                            break;
                        case ChartConfigEunm.CurrentTitlePen:
                            cs.BrushKey = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.BrushKey;
                            break;
                        // Buy/sell labels have two colours. The second Tag segment is compared
                        // with the integer text of EunmBuySellBrush.BuyBrushKey or SellBrushKey,
                        // and a missing or unmatched segment assigns nothing.
                        case ChartConfigEunm.BuySellTitlePen:
                            var bss = tags.Length > 1 ? tags[1] : "";
                            if (bss == ((int)EunmBuySellBrush.BuyBrushKey).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuyBrushKey;
                            }
                            else if (bss == ((int)EunmBuySellBrush.SellBrushKey).ToString())
                            {
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SellBrushKey;
                            }
                            break;
                    }
                    // When isReset is set, ExecuteEvent is called with the parsed member after any
                    // assignment, whether or not a branch above matched.
                    if (isReset)
                    {
                        ChartConfigManager.ExecuteEvent(chart);
                    }
                }
                catch
                {
                }
            }
            // Re-attach the colour handler after loading, so later user picks reach
            // SelectColorControl_BrushKeyChanged.
            cs.BrushKeyChangedEvent += SelectColorControl_BrushKeyChanged;
        }
        #endregion

        #region 颜色线性配置刷新
        /// <summary>
        /// 按配置刷新颜色线宽按键
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="isReset"></param>
        private void RefreshColorAndThicknessControl(ColorAndThicknessButton ct, bool isReset)
        {
            // Both the brush and thickness handlers are detached, so assigning BrushKey and
            // LineThickness below is not handled as a user change.
            ct.BrushKeyChangedEvent -= ColorAndThicknessControl_BrushKeyChanged;
            ct.LineThicknessChangedEvent -= ColorAndThicknessControl_LineThicknessChanged;
            if (ct.Tag != null)
            {
                try
                {
                    ChartConfigEunm chart = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), ct.Tag.ToString().Split(',')[0]);
                    string[] tags = ct.Tag.ToString().Split(',');
                    // kk holds the optional second segment, which selects which line of the K-line
                    // display this button controls. If that segment is absent, kk matches none of
                    // the comparisons and nothing is assigned.
                    var kk = tags.Length > 1 ? tags[1] : "";

                    // Only KTypeElementPen is mapped here. Any other parsed member leaves the
                    // button unchanged but still triggers ExecuteEvent when isReset is true.
                    if (chart == ChartConfigEunm.KTypeElementPen)
                    {
                        // The border line's colour and thickness come from whichever of AreaMap or
                        // LinearMap is the active style. For any other KLineTypeName, both stay
                        // unchanged.
                        if (kk == ((int)EunmColorAndLineBrush.BorderLine).ToString())
                        {
                            if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                Weldalio.DataVisualization.Interface.KLineType.AreaMap.ToString())
                            {
                                ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.LinePen;
                                ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.LineThickness;
                            }
                            else if (ChartConfigManager.ChartShowConfig.KLineTypeName ==
                                     Weldalio.DataVisualization.Interface.KLineType.LinearMap.ToString())
                            {
                                ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinePen;
                                ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LineThickness;
                            }
                        }
                        else if (kk == ((int)EunmColorAndLineBrush.baselineTopLinePen).ToString())
                        {
                            ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineTopLinePen;
                            ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.TopLineThickness;
                        }
                        else if (kk == ((int)EunmColorAndLineBrush.baselineBottomLinePen).ToString())
                        {
                            ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineBottomLinePen;
                            ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BottomLineThickness;
                        }
                    }
                    // ExecuteEvent runs only when the lookup above did not throw.
                    if (isReset)
                    {
                        ChartConfigManager.ExecuteEvent(chart);
                    }
                }
                catch
                {
                }
            }
            // Restore both handlers once loading is finished, so later colour and thickness edits
            // are handled again.
            ct.BrushKeyChangedEvent += ColorAndThicknessControl_BrushKeyChanged;
            ct.LineThicknessChangedEvent += ColorAndThicknessControl_LineThicknessChanged;
        }
        #endregion

        #region 颜色线型刷新
        /// <summary>
        /// 按配置刷新线型选择按键
        /// </summary>
        /// <param name="ls"></param>
        /// <param name="isReset"></param>
        private void RefreshLineSelectControl(LineTypeSelectButton ls, bool isReset)
        {
            // The line-type handler is detached so that assigning LineType from configuration does
            // not run LineSelectControl_SelectChanged.
            ls.LineTypeChangedEvent -= LineSelectControl_SelectChanged;
            if (ls.Tag != null)
            {
                try
                {
                    // Unlike the other three methods, this one parses the whole Tag string rather
                    // than its first comma segment. The Tag must therefore be just the member
                    // name, for example "StopLossPen". Anything Enum.Parse rejects goes to the
                    // catch.
                    ChartConfigEunm chart = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), ls.Tag.ToString());
                    // Each case copies only the LineType of the entry that the colour methods also
                    // use, for example SwitchPointPen reads LatestMarkedPrice. TrendLinePen has no
                    // case here, so a line-type button tagged with it keeps its current LineType.
                    switch (chart)
                    {
                        case ChartConfigEunm.SightLinePen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.Crosshairs.LineType;
                            break;
                        case ChartConfigEunm.SwitchPointPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineType;
                            break;
                        case ChartConfigEunm.ClosingPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.CloseingPrice.LineType;
                            break;
                        case ChartConfigEunm.StopPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineType;
                            break;
                        case ChartConfigEunm.DropLimitPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.PriceDropLimit.LineType;
                            break;
                        case ChartConfigEunm.CloseoutPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineType;
                            break;
                        case ChartConfigEunm.CloseoutPen_SellShort:
                            ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineType;
                            break;
                        case ChartConfigEunm.CloseoutPen_CloseOut:
                            ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineType;
                            break;
                        case ChartConfigEunm.OrderPricePen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.OrderPriceLine.LineType;
                            break;
                        case ChartConfigEunm.CostPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.CostLine.LineType;
                            break;
                        case ChartConfigEunm.StopProfinPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.StopProfit.LineType;
                            break;
                        case ChartConfigEunm.StopLossPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.StopLoss.LineType;
                            break;
                        case ChartConfigEunm.ConditionSheet:
                            ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheet.LineType;
                            break;
                        case ChartConfigEunm.ConditionSheet_SellShort:
                            ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineType;
                            break;
                        case ChartConfigEunm.ConditionSheet_CloseOut:
                            ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineType;
                            break;
                        case ChartConfigEunm.ConditionSheet_Reverse:
                            ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineType;
                            break;
                        // For KTypeElementPen, the only line style read is the baseline style of
                        // BaseLineMap, whatever the active K-line style is.
                        case ChartConfigEunm.KTypeElementPen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineStyle;
                            break;
                        case ChartConfigEunm.TrendLatestPriceLinePen:
                            ls.LineType = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineType;
                            break;
                    }
                    // The reset path calls ExecuteEvent for the parsed member after LineType has
                    // been loaded.
                    if (isReset)
                    {
                        ChartConfigManager.ExecuteEvent(chart);
                    }
                }
                catch
                {
                }
            }
            // Re-attach the selection handler so that later user choices are handled again. A null
            // or unparsable Tag still ends with the handler attached exactly once.
            ls.LineTypeChangedEvent += LineSelectControl_SelectChanged;
        }
        #endregion
    }
}
