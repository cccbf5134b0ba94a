/*
 * Deletes and saves the editor's custom indicators, and attaches event handlers to templated
 * elements. ConfirmDeleteIndicatorAsync asks the user, with a stronger warning when the source
 * uses notice functions. On confirmation it clears the indicator from IndicatorConfig,
 * IndicatorParameterManager and its file. Save builds an updated copy of the stored IndicatorModel
 * from a tree item's view model, the values from GetParamJsonStr and the line info in
 * _formulaGettableInterface. It also pushes parameters and line styles into
 * IndicatorParameterManager and returns the copy without storing it itself.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk.Indicator;
using Weldalio.Sdk.Helper;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Jalsavan.Sdk;
using IndicatorHelper = Weldalio.Sdk.Indicator.IndicatorHelper;
using LineInfo = Weldalio.DataVisualization.LineInfo;
namespace Weldalio.CompositeControl;

public partial class MyLanguageEditor : Border, IFuncEditor, IStyleConnector
{
    /// <summary>
    /// Group and chart labels kept as static strings so the editor's code refers to one value for
    /// each.
    /// </summary>
    private static readonly string SelfIndicatorGroupName = "自编指标";

    private static readonly string SystemGroupName = "系统指标";

    private static readonly string DefaultGroupName = "默认分组";

    private static readonly string MainChart = "主图";

    private static readonly string DeputyChart = "副图";

    private static readonly string DefaultNewIndicatorName = "新建指标";

    private static readonly string SquareGroupName = "广场指标";

    /// <summary>
    /// A routed command exposed publicly so XAML bindings or other controls can raise it.
    /// </summary>
    public static readonly RoutedCommand CloseAllDragTabItemCommand = new RoutedCommand();

    private static readonly double MouseMoveOffset = 2.0;

    /// <summary>
    /// Line keys starting with this prefix are skipped when Save collects line styles.
    /// </summary>
    private static readonly string _emptyTitleReservedName = "EMPTY_LINE_NAME_RESERVED";

    /// <summary>
    /// A single request header entry, shared by every instance.
    /// </summary>
    private static readonly Dictionary<string, string> _headerDic = new Dictionary<string, string> { 
    {
        "Business-Type",
        "FUTURES"
    } };

    /// <summary>
    /// Returns false when the user cancels, otherwise the result of deleting the indicator's file;
    /// the config entry and parameters are removed before the file deletion is attempted.
    /// </summary>
    private async Task<bool> ConfirmDeleteIndicatorAsync(LeftTreeViewItemViewModel viewModel)
    {
        string message = string.Concat("确认删除指标“", viewModel.NodeName, "”？");
        string paramsJson = JsonHelper.SerializeObjectByModel(IndicatorParameterManager.Instance.GetIndicatorParamModels(viewModel.IndicatorId, Periods.day));
        bool containsWarnFunc = false;
        // The pre-parse's return value is what counts here; when it is true, the default "confirm
        // delete" text is replaced by a warning that the indicator's alerts are deleted too.
        if (IndicatorHelper.IsPreParseContains(viewModel.SourceCode, paramsJson, "IsContainsNoticeFunction", ref containsWarnFunc))
        {
            message = "当前指标包含监控中的预警条件，删除指标后，预警将同步删除。";
        }
        // Only an OK result continues; any other dialog result leaves everything untouched.
        if (DialogWindowShow.Show(message, "删除指标", "确认删除", "取消", _parentWindow, null) != StandardDialogResult.OK)
        {
            return false;
        }
        // The model is looked up before its dictionary entry is removed, and then passed to the
        // file deletion.
        IndicatorModel indicatorModel = IndicatorConfig.GetIndicatorModelById(viewModel.IndicatorId);
        IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.Remove(viewModel.IndicatorId);
        await IndicatorParameterManager.Instance.RemoveIndicatorParameterAsync(viewModel.IndicatorId);
        return await IndicatorFileHelper.TryDeleteCustomIndicatorModelFileAsync(indicatorModel);
    }

    /// <summary>
    /// Returns null when no stored model matches vm.IndicatorId; isAfterPlot also clears the draft
    /// flag and allows the cloud parameter cleanup below.
    /// </summary>
    private async Task<IndicatorModel> Save(LeftTreeViewItemViewModel vm, bool isAfterPlot)
    {
        IndicatorModel indicatorModel = IndicatorConfig.GetIndicatorModelById(vm.IndicatorId);
        if (indicatorModel == null)
        {
            return null;
        }
        // Later changes go to the copy returned by ShallowCopy, not to the instance
        // IndicatorConfig returned.
        indicatorModel = indicatorModel.ShallowCopy();
        string symbol = "ALL";
        string paramsText = GetParamJsonStr(out var values, out var formulaGettableParamList, out var list, out var dicList);
        string previousParams = indicatorModel.Params;
        // previousParams is captured first so the cloud check below can tell whether the
        // parameters changed.
        indicatorModel.Params = IndicatorConfig.GetParamPeriodStr(symbol, paramsText, indicatorModel.Params);
        IndicatorParameterManager.Instance.SetParamValList(vm.IndicatorId, "ALL", values, list, dicList, formulaGettableParamList);
        if (isAfterPlot)
        {
            indicatorModel.IsDraft = false;
            vm.IsDraft = false;
        }
        List<IndicatorParamModel> indicatorParamModels = IndicatorParameterManager.Instance.GetIndicatorParamModels(vm.IndicatorId, Periods.day);
        string paramJson = JsonHelper.SerializeObjectByModel(indicatorParamModels);
        string contentStr = vm.SourceCode;
        // With SourceCodeEncrypt set and a non-empty user id, the source is DES-encrypted with the
        // user id as key; otherwise the plain text is used.
        if (indicatorModel.SourceCodeEncrypt && !string.IsNullOrEmpty(NewProtocol.CurrentToken.UserId))
        {
            contentStr = CryptoUtil.Cryptography.DesEncryptBase64(NewProtocol.CurrentToken.UserId, vm.SourceCode);
        }
        bool containsTrade = false;
        // Pre-parsing for trade functions decides whether the indicator counts as a backtesting
        // one and whether the tree shows its icon.
        indicatorModel.IsBacktesting = IndicatorHelper.IsPreParseContains(contentStr, paramJson, "IsContainsTradeFunction", ref containsTrade);
        vm.IsShowBacktestingIcon = indicatorModel.IsBacktesting;
        if (vm.IsMainIndicator && vm.AttachedType == 1)
        {
            indicatorModel.AttachedType = 1;
        }
        // A backtesting indicator is forced onto the main chart with AttachedType 0. Because this
        // runs before the copy from vm below, the saved model ends with IsMain true, AttachedType
        // 0 and PositionPeriod 1.
        if (vm.IsShowBacktestingIcon)
        {
            vm.IsMainIndicator = true;
            vm.AttachedType = 0;
            indicatorModel.AttachedType = 0;
        }
        vm.SourceCodeHasChanged = false;
        // Only "Curve" lines are kept, each saved with full opacity and marked selected.
        List<IndicatorLineInfoModel> lineInfoModels = new List<IndicatorLineInfoModel>();
        if (_formulaGettableInterface != null && _formulaGettableInterface.IndicatorLineInfos != null)
        {
            foreach (KeyValuePair<string, LineInfo> pair in _formulaGettableInterface.IndicatorLineInfos)
            {
                if (pair.Value.Type == "Curve" && !pair.Key.StartsWith(_emptyTitleReservedName))
                {
                    IndicatorLineInfoModel item = new IndicatorLineInfoModel
                    {
                        LineName = pair.Key,
                        Opacity = 1.0,
                        LineThick = pair.Value.Width,
                        ColorKey = pair.Value.Color,
                        IsSelected = 1
                    };
                    lineInfoModels.Add(item);
                }
            }
        }
        string lineStylesJson = string.Empty;
        // With no qualifying lines, an empty string is passed on as the line-style text.
        if (lineInfoModels.Count > 0)
        {
            lineStylesJson = JsonHelper.SerializeObjectByModel(lineInfoModels);
        }
        indicatorModel.LineStyles = IndicatorConfig.GetLineStylePeriodStr(symbol, lineStylesJson, indicatorModel.LineStyles);
        IndicatorParameterManager.Instance.SetLineInfoList(vm.IndicatorId, lineInfoModels, "ALL");
        indicatorModel.IsCloudSync = vm.IsCloudSync;
        // The comparison must run before SourceCode and ExtraYLines are overwritten below. For a
        // cloud-synced item after plotting, changing any of parameters, source or the four extra Y
        // values deletes the server-side parameters. For example, extra values 80, 20, 0, 0 are
        // compared as "80,20,0,0".
        if (indicatorModel.IsCloudSync == 1 && isAfterPlot && !(previousParams.Equals(indicatorModel.Params) && indicatorModel.SourceCode.Equals(vm.SourceCode) && indicatorModel.ExtraYLines.Equals($"{vm.ExtraYAxisValue1},{vm.ExtraYAxisValue2},{vm.ExtraYAxisValue3},{vm.ExtraYAxisValue4}")))
        {
            await IndicatorRequestHelper.DeleteIndicatorUGCParameterAsync(indicatorModel.IndicatorId);
        }
        // From here the view model's fields are copied onto the model, so the returned model
        // matches what the user edited.
        indicatorModel.SourceCode = vm.SourceCode;
        indicatorModel.Description = vm.Description;
        indicatorModel.ExtraYLines = $"{vm.ExtraYAxisValue1},{vm.ExtraYAxisValue2},{vm.ExtraYAxisValue3},{vm.ExtraYAxisValue4}";
        indicatorModel.Digit = vm.Digit;
        indicatorModel.Category = vm.Category;
        indicatorModel.Name = vm.NodeName;
        indicatorModel.IsReadonly = vm.IsReadOnly;
        if (vm.AttachedType == 1)
        {
            indicatorModel.AttachedType = 1;
        }
        else
        {
            indicatorModel.AttachedType = 0;
        }
        indicatorModel.IsMain = vm.IsMainIndicator;
        // The position period follows the main-chart flag: 1 for main, 0 otherwise.
        indicatorModel.PositionPeriod = (vm.IsMainIndicator ? 1 : 0);
        // Notice functions are extracted from the plain source, not from the possibly encrypted
        // text.
        indicatorModel.NoticeFunctions = IndicatorHelper.GetNoticeFunctionModels(vm.SourceCode, paramJson);
        return indicatorModel;
    }

    /// <summary>
    /// DebuggerHidden keeps the debugger from stepping into this handler wiring.
    /// </summary>
    [DebuggerHidden]
    void IStyleConnector.Connect(int connectionId, object target)
    {
        // Several ids share a handler, for example 85, 87, 89 and 91 all commit a grid cell on
        // lost focus; any id not listed attaches nothing.
        switch (connectionId)
        {
            case 9:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += indicatorMinusIcon_PreviewMouseLeftButtonDown;
                break;
            case 10:
            case 24:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += strategyRunIcon_PreviewMouseLeftButtonDown;
                break;
            case 11:
            case 25:
                ((UIElement)(WeldalioIcon)target).PreviewMouseDown += indicatorDescription_PreviewMouseDown;
                break;
            case 21:
                ((UIElement)(DockPanel)target).PreviewMouseRightButtonUp += TreeViewItem_MouseRightButtonUp;
                break;
            case 22:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += manualIndicatorMenuIcon_PreviewMouseDown;
                break;
            case 23:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += indicatorAddIcon_PreviewMouseLeftButtonDown;
                break;
            case 26:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += indicatorDeleteIcon_PreviewMouseLeftButtonDown;
                break;
            case 27:
                ((UIElement)(WeldalioIcon)target).PreviewMouseLeftButtonDown += indicatorSquareUninstallBtn_PreviewMouseLeftButtonDown;
                break;
            case 84:
                ((UIElement)(TextBlock)target).PreviewMouseLeftButtonDown += GridCellEdit;
                break;
            case 85:
            case 87:
            case 89:
            case 91:
                ((UIElement)(TextBox)target).LostFocus += GridCellCommit;
                break;
            case 86:
            case 88:
            case 90:
                ((UIElement)(TextBlock)target).PreviewMouseLeftButtonDown += GridCellEdit;
                break;
        }
    }
}
