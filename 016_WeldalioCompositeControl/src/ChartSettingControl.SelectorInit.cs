/*
 * Copies the saved chart settings in ChartConfigManager.ChartShowConfig into the settings panel's
 * colour buttons, colour-and-thickness buttons, line-style buttons and combo boxes, and shows the
 * style panels that match the K-line type. Each Init method finds its controls under the setting
 * element once and caches them in a field list. For each control it handles, it detaches the
 * control's change handler, reads the control's Tag to choose which configuration value to copy,
 * writes that value, and then reattaches the handler. When isReset is true, each control whose Tag
 * parses also makes ChartConfigManager raise the event for its configuration key.
 * InitKLineTypeTextblock chooses the style panels from a type name and calls the colour
 * initialisers again so that type-dependent buttons follow the current type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;
using ChartConfigEunm = Weldalio.Sdk.ChartConfigEunm;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ChartSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChartSettingControl : UserControl, IDisposable, INewThemeColorChangedInterface
    {

        /// <summary>
        /// 初始化颜色选择控件
        /// </summary>
        /// <param name="isReset">是否触发事件</param>
        private void InitColorSelectColorControl(bool isReset = false)
        {
            // The search runs only while the cached list is null or empty, so later calls reuse
            // the same buttons. If the search finds no buttons, the condition is true again on the
            // next call and the search is repeated.
            if (_colorSelectControls == null || _colorSelectControls.Count == 0)
            {
                // FindChildControl fills the field through ref. The null-conditional ForEach below
                // does nothing if the list is still null afterwards.
                this.setting.FindChildControl<ColorOnlyButton>(ref _colorSelectControls);
            }
            _colorSelectControls?.ForEach(cs =>
            {
                // The handler is detached here and reattached at the end, so repeated calls do not
                // add more subscriptions. The BrushKey writes below also run while this handler is
                // detached.
                cs.BrushKeyChangedEvent -= SelectColorControl_BrushKeyChanged;
                // A button without a Tag gets no value written and no reset event, but the handler
                // is still reattached at the end.
                if (cs.Tag != null)
                {
                    try
                    {
                        // The Tag holds a ChartConfigEunm name, optionally followed by a comma and
                        // a second field, and only the text before the first comma is parsed. For
                        // example, "KLine" and "KLine,3" both give ChartConfigEunm.KLine.
                        // Enum.Parse throws on an unknown name, and the empty catch swallows it,
                        // so that button keeps its old BrushKey and raises no reset event.
                        var c1 = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cs.Tag.ToString().Split(',')[0]);
                        // A key with no case here writes nothing to the button, but it still
                        // raises its event when isReset is true.
                        switch (c1)
                        {
                            case ChartConfigEunm.KLine:
                                // The second Tag field is compared as text with the decimal
                                // integer value of a WarehouseKLineTypeParamList member, so
                                // "KLine,3" matches only the member whose value is 3. A Tag
                                // without a comma gives an empty string, which matches no member
                                // and leaves the BrushKey unchanged.
                                var type2 = cs.Tag.ToString().Split(',').Length > 1 ? cs.Tag.ToString().Split(',')[1] : "";
                                // American line, area map and base line map colours are refreshed
                                // whatever K-line type is current. The body, border and line
                                // colours further down are refreshed only for the type named in
                                // KLineTypeName, so buttons for the other types keep the BrushKey
                                // they already had.
                                if (type2 == ((int)WarehouseKLineTypeParamList.AmericanLineRiseSetting).ToString())
                                {
                                    // The ?. operator writes a null BrushKey instead of throwing
                                    // when that style's parameter object is null. Every
                                    // shared-setting branch below does the same.
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine?.RisePen;
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.AmericanLineFallSetting).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AmericanLine?.FallPen;
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.AreaMapAreaFillColorSetting).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap?.AreaFillColor;
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapBaselineTopFillColorSetting).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap?.BaselineTopFillColor;
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapBaselineBottomFillColorSetting).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap?.BaselineBottomFillColor;
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapBaselinePenSetting).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap?.BaselinePen;
                                }

                                else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.NormalKLine.ToString())
                                {
                                    // This is reached only when the second field matched none of
                                    // the shared settings above and the configured type is
                                    // NormalKLine. The check reads ChartShowConfig.KLineTypeName
                                    // and not a method argument, so the configuration must already
                                    // hold the new type name before this method runs.
                                    if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineBodyRiseBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.BodyRiseBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineBodyFallBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.BodyFallBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineBorderRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.BorderRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineBorderFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.BorderFallPen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineLineRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.LineRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.NormalKLineLineFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.NormalKLine?.LineFallPen;
                                    }
                                }
                                else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.AverageKLine.ToString())
                                {
                                    // This uses the same six tag-to-property mappings as the
                                    // normal K-line block, but reads the AverageKLine parameters.
                                    if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineBodyRiseBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.BodyRiseBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineBodyFallBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.BodyFallBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineBorderRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.BorderRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineBorderFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.BorderFallPen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineLineRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.LineRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.AverageKLineLineFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AverageKLine?.LineFallPen;
                                    }
                                }
                                else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.SolidKLine.ToString())
                                {
                                    // This uses the same six mappings again, reading the
                                    // SolidKLine parameters.
                                    if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineBodyRiseBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.BodyRiseBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineBodyFallBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.BodyFallBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineBorderRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.BorderRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineBorderFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.BorderFallPen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineLineRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.LineRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.SolidKLineLineFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.SolidKLine?.LineFallPen;
                                    }
                                }
                                else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.Tower.ToString())
                                {
                                    // The tower block handles four tag values. Any other second
                                    // field leaves the tower button unchanged.
                                    if (type2 == ((int)WarehouseKLineTypeParamList.TowerKLineLineRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine?.BodyRiseBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.TowerKLineBodyFallBrushSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine?.BodyFallBrush;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.TowerKLineBorderRisePenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine?.BorderRisePen;
                                    }
                                    else if (type2 == ((int)WarehouseKLineTypeParamList.TowerKLineBorderFallPenSetting).ToString())
                                    {
                                        cs.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.TowerKLine?.BorderFallPen;
                                    }
                                }
                                // A KLine tag that matched nothing, or a type name that is none of
                                // the four gated styles, reaches this break without changing the
                                // button.
                                break;
                            // Each of these four keys keeps a single BrushKey, so the second Tag
                            // field is ignored for them.
                            case ChartConfigEunm.VerticalAxisCoordinates:
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.VerticalAxisCoordinates.BrushKey;
                                break;
                            case ChartConfigEunm.HorizontalAxisCoordinates:
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.HorizontalAxisCoordinates.BrushKey;
                                break;
                            case ChartConfigEunm.CountDown:
                                // The countdown colour is stored next to the countdown style,
                                // which the combo box initialiser selects from CountDownStyle.
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.CountDown.BrushKey;
                                break;
                            case ChartConfigEunm.LatestPriceLabelSet:
                                cs.BrushKey = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.BrushKey;
                                break;
                            case ChartConfigEunm.BuySellLabelSet:
                                // Buy and sell colours share the BuySellLabelSet key. They are
                                // told apart by comparing the second Tag field with the LabelColor
                                // integer value as text, and any other value leaves the button
                                // unchanged.
                                var label = cs.Tag.ToString().Split(',').Length > 1 ? cs.Tag.ToString().Split(',')[1] : "";
                                if (label == ((int)LabelColor.buyColor).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.BuyBrushKey;
                                }
                                else if (label == ((int)LabelColor.sellColor).ToString())
                                {
                                    cs.BrushKey = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SellBrushKey;
                                }
                                break;
                        }
                        // The event is raised once per button, so several buttons that share a key
                        // raise that key's event several times during one reset. It is raised only
                        // after the switch has finished for this button, and it is skipped if
                        // parsing threw.
                        if (isReset)
                        {
                            ChartConfigManager.ExecuteEvent(c1);
                        }
                    }
                    catch { }
                }
                // This line is outside the try, so the handler is reattached even when the Tag
                // failed to parse.
                cs.BrushKeyChangedEvent += SelectColorControl_BrushKeyChanged;
            });
        }

        /// <summary>
        /// 初始化颜色和加粗选择控件
        /// </summary>
        /// <param name="isReset">是否触发事件</param>
        private void InitColorAndThicknessControl(bool isReset = false)
        {
            // Uses the same find-once caching as the colour buttons, with a separate list for
            // ColorAndThicknessButton.
            if (_colorAndThicknessControls == null || _colorAndThicknessControls.Count == 0)
            {
                this.setting.FindChildControl<ColorAndThicknessButton>(ref _colorAndThicknessControls);
            }
            _colorAndThicknessControls?.ForEach(ct =>
            {
                // Both handlers are detached before the writes and reattached after the try. The
                // BrushKey and LineThickness writes therefore run with no handler attached, and
                // repeated calls do not add subscriptions.
                ct.BrushKeyChangedEvent -= ColorAndThicknessControl_BrushKeyChanged;
                ct.LineThicknessChangedEvent -= ColorAndThicknessControl_LineThicknessChanged;
                if (ct.Tag != null)
                {
                    try
                    {
                        // The Tag format matches the colour buttons: a ChartConfigEunm name, then
                        // an optional comma and a second field.
                        var c1 = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), ct.Tag.ToString().Split(',')[0]);

                        // The second field is split out before the key is checked. Only KLine uses
                        // it; controls with other keys get nothing written and only raise the
                        // reset event.
                        var type2 = ct.Tag.ToString().Split(',').Length > 1 ? ct.Tag.ToString().Split(',')[1] : "";
                        if (c1 == ChartConfigEunm.KLine)
                        {
                            // A single area-map line tag serves both the area map and the linear
                            // map, and the configured KLineTypeName decides between them. If the
                            // current type is neither, the button is left unchanged.
                            if (type2 == ((int)WarehouseKLineTypeParamList.AreaMapLineSetting).ToString())
                            {
                                if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.AreaMap.ToString())
                                {
                                    ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap?.LinePen;
                                    // This line reads AreaMap without ?., so when AreaMap is null
                                    // the BrushKey has already been set to null and this read
                                    // throws. The catch then skips the reset event for this
                                    // button. The LinearMap branch and the base line branches
                                    // below behave the same way.
                                    ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.LineThickness;
                                }
                                //线形图
                                else if (ChartConfigManager.ChartShowConfig.KLineTypeName == KLineType.LinearMap.ToString())
                                {
                                    ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap?.LinePen;
                                    ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LineThickness;
                                }
                            }
                            else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapBaselineTopLineSetting).ToString())
                            {
                                // The base line map's top and bottom lines are refreshed whatever
                                // type is current, and each reads its own thickness field.
                                ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap?.BaselineTopLinePen;
                                ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.TopLineThickness;
                            }
                            else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapBaselineBottomLineSetting).ToString())
                            {
                                ct.BrushKey = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap?.BaselineBottomLinePen;
                                ct.LineThickness = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BottomLineThickness;
                            }
                        }
                        // The event is raised for every button whose Tag parsed, including those
                        // whose values were not written above.
                        if (isReset)
                        {
                            ChartConfigManager.ExecuteEvent(c1);
                        }
                    }
                    catch { }
                }
                ct.BrushKeyChangedEvent += ColorAndThicknessControl_BrushKeyChanged;
                ct.LineThicknessChangedEvent += ColorAndThicknessControl_LineThicknessChanged;
            });
        }

        /// <summary>
        /// 初始化线段类型选择按钮控件
        /// </summary>
        /// <param name="isReset">是否触发事件</param>
        private void InitLineSelectControl(bool isReset = false)
        {
            // Line-style buttons are found once and cached in their own list.
            if (_lineSelectControls == null || _lineSelectControls.Count == 0)
            {
                this.setting.FindChildControl<LineTypeSelectButton>(ref _lineSelectControls);
            }
            _lineSelectControls?.ForEach(ls =>
            {
                // The handler is detached for the LineType writes below and reattached after the
                // try, whether parsing succeeded or not.
                ls.LineTypeChangedEvent -= LineSelectControl_SelectChanged;
                if (ls.Tag != null)
                {
                    try
                    {
                        // The whole Tag is parsed with no comma split, so these buttons need a
                        // bare ChartConfigEunm name. A Tag such as "Crosshairs,1" makes Enum.Parse
                        // throw, and the button keeps its line type and raises no event.
                        var c1 = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), ls.Tag.ToString());
                        // Each key copies the LineType of its own configuration entry. A parsed
                        // key with no case leaves the button as it was, but still raises its event
                        // on reset.
                        switch (c1)
                        {
                            case ChartConfigEunm.Crosshairs:
                                ls.LineType = ChartConfigManager.ChartShowConfig.Crosshairs.LineType;
                                break;
                            case ChartConfigEunm.LatestMarkedPrice:
                                ls.LineType = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LineType;
                                break;
                            case ChartConfigEunm.CloseingPrice:
                                ls.LineType = ChartConfigManager.ChartShowConfig.CloseingPrice.LineType;
                                break;
                            case ChartConfigEunm.PriceRiseLimit:
                                ls.LineType = ChartConfigManager.ChartShowConfig.PriceRiseLimit.LineType;
                                break;
                            case ChartConfigEunm.PriceDropLimit:
                                ls.LineType = ChartConfigManager.ChartShowConfig.PriceDropLimit.LineType;
                                break;
                            case ChartConfigEunm.HanfingSingleLine:
                                ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLine.LineType;
                                break;
                            case ChartConfigEunm.HanfingSingleLineSellShort:
                                ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLineSellShort.LineType;
                                break;
                            case ChartConfigEunm.HanfingSingleLineCloseOut:
                                ls.LineType = ChartConfigManager.ChartShowConfig.HanfingSingleLineCloseOut.LineType;
                                break;
                            case ChartConfigEunm.OrderPrice:
                                ls.LineType = ChartConfigManager.ChartShowConfig.OrderPriceLine.LineType;
                                break;
                            case ChartConfigEunm.CostLine:
                                ls.LineType = ChartConfigManager.ChartShowConfig.CostLine.LineType;
                                break;
                            case ChartConfigEunm.StopProfitLine:
                                ls.LineType = ChartConfigManager.ChartShowConfig.StopProfit.LineType;
                                break;
                            case ChartConfigEunm.StopLossLine:
                                ls.LineType = ChartConfigManager.ChartShowConfig.StopLoss.LineType;
                                break;
                            case ChartConfigEunm.ConditionSheet:
                                ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheet.LineType;
                                break;
                            case ChartConfigEunm.ConditionSheetSellShort:
                                ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetSellShort.LineType;
                                break;
                            case ChartConfigEunm.ConditionSheetCloseOut:
                                ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetCloseOut.LineType;
                                break;
                            case ChartConfigEunm.ConditionSheetReverse:
                                ls.LineType = ChartConfigManager.ChartShowConfig.ConditionSheetReverse.LineType;
                                break;
                            case ChartConfigEunm.KLine:
                                // The only KLine line-style button shows the base line map's
                                // BaselineStyle. BaseLineMap is read without ?., so a null
                                // BaseLineMap throws into the catch and skips the reset event.
                                ls.LineType = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.BaselineStyle;
                                break;
                            case ChartConfigEunm.TrendLatestPriceLine:
                                ls.LineType = ChartConfigManager.ChartShowConfig.TrendLatestPriceLineSetting.LineType;
                                break;
                        }
                        // The event is raised only after the LineType write has succeeded for this
                        // button.
                        if (isReset)
                        {
                            ChartConfigManager.ExecuteEvent(c1);
                        }
                    }
                    catch { }
                }
                // The handler is reattached outside the try, so a button whose Tag failed to parse
                // still reports user changes.
                ls.LineTypeChangedEvent += LineSelectControl_SelectChanged;
            });
        }

        /// <summary>
        /// 初始化下拉框控件
        /// </summary>
        /// <param name="isReset">是否触发事件</param>
        private void InitComboxControl(bool isReset = false)
        {
            // Every ComboBox under the setting element is found once. Combo boxes without a Tag
            // stay in the list but are ignored below.
            if (_listCbk == null || _listCbk.Count == 0)
            {
                this.setting.FindChildControl<ComboBox>(ref _listCbk);
            }
            _listCbk?.ForEach(cb =>
            {
                // Unlike the button initialisers, the detach and reattach are inside this check. A
                // ComboBox without a Tag therefore never gets Combox_SelectChanged from this
                // method.
                if (cb.Tag != null)
                {
                    // The handler is detached first so that the SelectedValue and SelectedIndex
                    // writes below, which raise SelectionChanged when they change the selection,
                    // do not reach Combox_SelectChanged.
                    cb.SelectionChanged -= Combox_SelectChanged;
                    try
                    {
                        // Only the text before the first comma names the key. Only the KLine case
                        // below reads the second field.
                        var c1 = (ChartConfigEunm)Enum.Parse(typeof(ChartConfigEunm), cb.Tag.ToString().Split(',')[0]);
                        switch (c1)
                        {
                            case ChartConfigEunm.LatestMarkedPrice:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle;
                                // Style 0 hides the colour and line rows and style 1 shows them.
                                // Any other style leaves their visibility as it was.
                                if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == 0)
                                {
                                    LatestMarkedPriceColor.Visibility = Visibility.Collapsed;
                                    LatestMarkedPriceLine.Visibility = Visibility.Collapsed;
                                }
                                else if (ChartConfigManager.ChartShowConfig.LatestMarkedPrice.LatestMarkedPriceStyle == 1)
                                {
                                    LatestMarkedPriceColor.Visibility = Visibility.Visible;
                                    LatestMarkedPriceLine.Visibility = Visibility.Visible;
                                }
                                break;
                            case ChartConfigEunm.CrossFloat:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.CrossFloat.CrossFloatStyle;
                                break;
                            case ChartConfigEunm.KLineGap:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineGap.KLineGapStyle;
                                break;
                            case ChartConfigEunm.CountDown:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.CountDown.CountDownStyle;
                                break;
                            case ChartConfigEunm.RiseAndFallMode:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.RiseAndFallMode;
                                break;
                            case ChartConfigEunm.CallAuction:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.CallAuction;
                                break;
                            case ChartConfigEunm.CoordinateSwitch:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.CoordinateSwitch;
                                break;
                            case ChartConfigEunm.KLineMode:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineMode;
                                break;
                            case ChartConfigEunm.VerticalAxisCoordinates:
                                // Both axis font boxes select the stored FontKey. Their colours
                                // are handled by the colour buttons tagged with the same keys.
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.VerticalAxisCoordinates.FontKey;
                                break;
                            case ChartConfigEunm.HorizontalAxisCoordinates:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.HorizontalAxisCoordinates.FontKey;
                                break;
                            case ChartConfigEunm.KLine:
                                // The second field selects which map setting this KLine combo box
                                // shows. If it is empty or matches nothing, the selection is left
                                // as it was.
                                var type2 = cb.Tag.ToString().Split(',').Length > 1 ? cb.Tag.ToString().Split(',')[1] : "";

                                // The source boxes for the area map, base line map and linear map
                                // are set from SourcePrice converted to text, so their item values
                                // are compared as strings. A null parameter object leaves the
                                // selection unchanged.
                                if (type2 == ((int)WarehouseKLineTypeParamList.AreaSourceSetting).ToString())
                                {
                                    if (ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap != null)
                                    {
                                        cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.AreaMap.SourcePrice.ToString();
                                    }
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.BaseLineMapSourceSetting).ToString())
                                {
                                    if (ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap != null)
                                    {
                                        cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.BaseLineMap.SourcePrice.ToString();
                                    }
                                }
                                else if (type2 == ((int)WarehouseKLineTypeParamList.LinearMapSourceSetting).ToString())
                                {
                                    if (ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap != null)
                                    {
                                        cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.SourcePrice.ToString();
                                    }
                                }
                               else if (type2 == ((int)WarehouseKLineTypeParamList.LinearTypeSetting).ToString())
                                {
                                     // LinearMap itself has no null check here, so a null
                                     // LinearMap throws into the catch. A null or empty LinearType
                                     // selects the first item instead of leaving the box empty.
                                     if (!string.IsNullOrEmpty(ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinearType))
                                    {
                                        cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineParameter.LinearMap.LinearType;
                                    }
                                     else
                                    {
                                        cb.SelectedIndex = 0;
                                    }
                                }
                                break;
                            case ChartConfigEunm.TrendAxisType:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.TrendAxisType;
                                break;
                            case ChartConfigEunm.KLinePositionSetting:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLinePositionSetting;
                                // Position 0 shows both axis rows. Any other value, not only 1,
                                // hides them.
                                if (ChartConfigManager.ChartShowConfig.KLinePositionSetting == 0)
                                {
                                    LeftAxisRow.Visibility = Visibility.Visible;
                                    RightAxisRow.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    LeftAxisRow.Visibility = Visibility.Collapsed;
                                    RightAxisRow.Visibility = Visibility.Collapsed;
                                }
                                break;
                            case ChartConfigEunm.KLineLeftAxisSetting:
                                // The left-axis box reads one of three stored values, chosen by
                                // the current CoordinateSwitch, so CoordinateSwitch must be up to
                                // date before this runs. A switch value other than the three axis
                                // kinds leaves the selection unchanged.
                                if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.RealAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.RealLeftAxisShow;
                                }
                                else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.PercentageAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.PercentageLeftAxisShow;
                                }
                                else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.LogarithmAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineLeftAxisShow.LogarithmLeftAxisShow;
                                }
                                break;
                            case ChartConfigEunm.KLineRightAxixSetting:
                                // The right-axis box uses the same three-way choice, reading the
                                // KLineRightAxisShow fields.
                                if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.RealAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.RealRightAxisShow;
                                }
                                else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.PercentageAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.PercentageRightAxisShow;
                                }
                                else if (ChartConfigManager.ChartShowConfig.CoordinateSwitch == (int)CoordinateAxisEnum.LogarithmAxis)
                                {
                                    cb.SelectedValue = ChartConfigManager.ChartShowConfig.KLineRightAxisShow.LogarithmRightAxisShow;
                                }
                                break;
                            case ChartConfigEunm.LatestPriceLabelSet:
                                // Label sizes come from SizeStyle. The colours for these two keys
                                // are set by the colour buttons.
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.LatestPriceLabelSetting.SizeStyle;
                                break;
                            case ChartConfigEunm.BuySellLabelSet:
                                cb.SelectedValue = ChartConfigManager.ChartShowConfig.BuySellLabelSetting.SizeStyle;
                                break;
                        }
                        // The event is raised only if every write for this box succeeded, because
                        // an exception jumps past this block to the catch.
                        if (isReset)
                        {
                            ChartConfigManager.ExecuteEvent(c1);
                        }
                    }
                    catch { }
                    // The handler is reattached after the try, so it is restored even when parsing
                    // threw.
                    cb.SelectionChanged += Combox_SelectChanged;
                }
            });
        }

        /// <summary>
        /// The type name arrives as text. Only a name that Enum.TryParse accepts changes the
        /// panels; any other name leaves the panels as they were and only shows the normal K-line
        /// label.
        /// </summary>
        private void InitKLineTypeTextblock(string kLineTypeName, bool isReset)
        {
            try
            {
                // This default label is kept when the name does not parse.
                string tips = "(普通K线图)";
                // TryParse also accepts numeric strings. A name of "99" parses even if no member
                // has that value, and the switch then takes the default branch and lays out the
                // normal K-line panel.
                if (Enum.TryParse(kLineTypeName, out KLineType _))
                {
                    // All style panels are collapsed and the Yx rows are shown before the switch.
                    // Each case then only has to turn on its own controls, and the previous type's
                    // panel never stays visible.
                    AmericanLinePanel.Visibility = Visibility.Collapsed;
                    AreaMapPanel.Visibility = Visibility.Collapsed;
                    BaseLineMapPanel.Visibility = Visibility.Collapsed;
                    ColumnarKLinePanel.Visibility = Visibility.Collapsed;
                    LinearMapPanel.Visibility = Visibility.Collapsed;
                    YxTextBlock.Visibility = Visibility.Visible;
                    YxRaiseColorSelect.Visibility = Visibility.Visible;
                    YxRaiseText.Visibility = Visibility.Visible;
                    YxFailColorSelect.Visibility = Visibility.Visible;
                    YxFailText.Visibility = Visibility.Visible;
                    // The name is parsed a second time to get the value. This cannot throw,
                    // because TryParse has already accepted the same string.
                    switch ((KLineType)Enum.Parse(typeof(KLineType), kLineTypeName))
                    {
                        case KLineType.AverageKLine:
                            // For the average K-line, the rise-body colour is editable and both
                            // cap options are disabled.
                            ColumnarKLinePanel.Visibility = Visibility.Visible;
                            //涨色  && 阳线
                            BodyRiseColorCtl.IsEnabled = true;
                            //跌色  && 阴线
                            InitColorSelectColorControl();
                            // The colour refresh just above runs with isReset left false, so it
                            // raises no events. It reads KLineTypeName from the configuration, so
                            // it refreshes the average K-line buttons only if the configuration
                            // already names this type. The label goes back to the C2 brush key,
                            // undoing the fixed grey that the tower and normal cases set.
                            BodyRiseColorTb.SetForegroundKey(BrushKeys.C2);
                            // KlineCapCb and KlineCapCbx are always set together. The solid,
                            // American line and normal K-line styles enable them; the other styles
                            // disable them.
                            KlineCapCb.IsEnabled = false;
                            KlineCapCbx.IsEnabled = false;
                            tips = "(平均K线图)";
                            break;
                        case KLineType.SolidKLine:
                            // The solid K-line matches the average K-line except that the cap
                            // options stay enabled.
                            ColumnarKLinePanel.Visibility = Visibility.Visible;
                            //涨色
                            BodyRiseColorCtl.IsEnabled = true;
                            //跌色
                            InitColorSelectColorControl();
                            BodyRiseColorTb.SetForegroundKey(BrushKeys.C2);
                            KlineCapCb.IsEnabled = true;
                            KlineCapCbx.IsEnabled = true;
                            tips = "(实心K线图)";
                            break;
                        // The American line and the three map styles below do not touch
                        // BodyRiseColorCtl or its label, so those keep whatever state the last
                        // candlestick-style type left them in.
                        case KLineType.AmericanLine:
                            AmericanLinePanel.Visibility = Visibility.Visible;
                            KlineCapCb.IsEnabled = true;
                            KlineCapCbx.IsEnabled = true;
                            tips = "(美国线图)";
                            break;
                        case KLineType.Tower:
                            ColumnarKLinePanel.Visibility = Visibility.Visible;
                            // The tower refreshes its colour buttons before it disables the
                            // rise-body control, and greys the label with a fixed brush read from
                            // Theme.Brushes instead of a brush key.
                            InitColorSelectColorControl();
                            //涨色
                            BodyRiseColorCtl.IsEnabled = false;                          
                            // Tower also hides the Yx colour controls. They are shown again before
                            // the switch, so other styles display them.
                            BodyRiseColorTb.Foreground = Theme.Brushes[BrushKeys.Gray6];

                            KlineCapCb.IsEnabled = false;
                            KlineCapCbx.IsEnabled = false;
                            YxTextBlock.Visibility = Visibility.Collapsed;
                            YxRaiseColorSelect.Visibility = Visibility.Collapsed;
                            YxRaiseText.Visibility = Visibility.Collapsed;
                            YxFailColorSelect.Visibility = Visibility.Collapsed;
                            YxFailText.Visibility = Visibility.Collapsed;
                            tips = "(宝塔线图)";
                            break;
                        case KLineType.BaseLineMap:
                            // The base line map panel's colour and line buttons are refreshed by
                            // the initialisers whatever type is current, so no refresh call is
                            // needed here.
                            BaseLineMapPanel.Visibility = Visibility.Visible;
                            KlineCapCb.IsEnabled = false;
                            KlineCapCbx.IsEnabled = false;
                            tips = "(基准线图)";
                            break;
                        case KLineType.LinearMap:
                            LinearMapPanel.Visibility = Visibility.Visible;
                            KlineCapCb.IsEnabled = false;
                            KlineCapCbx.IsEnabled = false;
                            tips = "(线形图)";
                            // This refreshes the line colour and thickness buttons, whose shared
                            // area/linear tag is resolved from the configured KLineTypeName. No
                            // events are raised because isReset is left false.
                            InitColorAndThicknessControl();
                            break;
                        case KLineType.AreaMap:
                            AreaMapPanel.Visibility = Visibility.Visible;
                            KlineCapCb.IsEnabled = false;
                            KlineCapCbx.IsEnabled = false;
                            tips = "(面积图)";
                            // The area map uses the same refresh, so its line button shows the
                            // area map's pen and thickness when the configuration names AreaMap.
                            InitColorAndThicknessControl();
                            break;
                        case KLineType.NormalKLine:
                        // NormalKLine and any parsed value without its own case share this layout.
                        // The rise-body colour is disabled and greyed with a fixed theme brush,
                        // and the cap options are enabled.
                        default:
                            ColumnarKLinePanel.Visibility = Visibility.Visible;
                            InitColorSelectColorControl();
                            BodyRiseColorCtl.IsEnabled = false;
                            BodyRiseColorTb.Foreground = Theme.Brushes[BrushKeys.Gray6];
                            KlineCapCb.IsEnabled = true;
                            KlineCapCbx.IsEnabled = true;
                            tips = "(普通K线图)";
                            break;
                    }
                }
                // The label is set whether or not the name parsed, so an unrecognised name shows
                // the normal K-line label.
                KLineNameTBK.Text = tips;
                // This subscription runs on every call of this method, after the panels are set
                // up, including calls where the name did not parse.
                ChartConfigManager.SubscribeChartConfigEvent(KLineTypeChanged, ChartConfigEunm.KLineType);
                // A reset raises the module-visibility event, not the K-line type event. It is
                // raised only if nothing above threw, because the empty catch ends the method
                // silently on any exception and skips the label, the subscription and this event.
                if (isReset)
                {
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.KLineModuleVisibleChanged);
                }
            }
            catch
            {
            }
        }
    }
}
