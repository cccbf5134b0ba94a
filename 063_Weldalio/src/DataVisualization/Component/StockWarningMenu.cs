/*
 * Opens the add-warning dialog for the single selected security. It finds the widget the context
 * menu was opened on, records the action, requests realtime values for the warning fields, and
 * passes them to the dialog together with the owner window.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component;

/// <summary>
/// 股票预警右键菜单组件
/// </summary>
public class StockWarningMenu : SingleSecurityMenuItem
{
    #region 构造函数

    public StockWarningMenu() : base("Charting.StockWarningFuture", "") { }

    #endregion

    #region 强制实现的虚方法

    /// <summary>
    /// 判断是否应该显示菜单项
    /// </summary>
    protected override bool ShouldShowMenuItem()
    {
        // 只对有效的单个证券显示
        return !Security.IsNullOrBad(SelectedSecurity);
    }

    /// <summary>
    /// 执行菜单动作
    /// </summary>
    protected override async Task ExecuteActionAsync()
    {
        try
        {
            // 获取当前菜单的所有者Widget
            var ownerWidget = GetOwnerWidget();
            // Without an owner widget nothing is recorded or requested, because the dialog is
            // opened on the widget's owner window.
            if (ownerWidget == null)
                return;

            // 发送统计信息
            Jalsavan.Sdk.BratenorControl.SendActionInPage(24980, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "股票预警", "右键");

            // 数据请求
            var rsp = await Jalsavan.Sdk.DataCenterWrap.RequestRealtimeV2(SelectedSecurity, Weldalio.Sdk.Warn.WarnHelper.list_fields.Select(item => item));
            // The reply is built from the response before Reset is called on it.
            var reply = new Weldalio.Core.RealtimeReplyData(rsp, Weldalio.Sdk.Warn.WarnHelper.list_fields);
            rsp.Reset();

            // 打开预警对话框
            CompositeControl.WarnControlManager.OpenAddWarnDialog(SelectedSecurity, reply, true, ownerWidget.GetOwnerWindow());
        }
        catch (Exception ex)
        {
            // Any failure in the lookup, the request or the dialog is logged here, so the returned
            // task does not fault.
            APMLogger.AddQuoteExceptionAndLocal(ex, GetType().Name + ".ExecuteActionAsync");
        }
    }

    #endregion

    #region 重载方法：事件区域（PaintGridBaseComponent部分）

    /// <summary>
    /// 获取当前菜单的所有者Widget
    /// </summary>
    private Widget GetOwnerWidget()
    {
        // Walks up the logical tree to the nearest ContextMenu and takes its PlacementTarget. The
        // result is null when there is no such menu or the target is not a Widget.
        var widget = this.GetNearestLogicalParentWithType<ContextMenu>()?.PlacementTarget as Widget;
        if (widget is null) return null;
        return widget;
    }

    #endregion
}
