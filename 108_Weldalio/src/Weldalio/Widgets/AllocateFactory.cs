namespace Weldalio.Widgets
{
    using System;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Operations.Defines;
    using Weldalio.Table;

    /// <summary>
    /// 表格控件创建实现
    /// </summary>
    public static class WeldalioTableControlFactory
    {
        /// <summary>
        /// Refresh throttle used only when the optimized-rendering switch is on.
        /// </summary>
        private static readonly TimeSpan OptimizedRenderInterval = TimeSpan.FromMilliseconds(400);

        // 创建表格控件
        public static QuotationTableControl CreateQuotationTableControl()
        {
            // The switch defaults to off, so a plain control is created unless the switch is
            // enabled.
            var control = !OperationSwitches.Instance.IsOpen(OperationDefines.WeldalioTableOptimizedRendering, false) ? new QuotationTableControl() : new QuotationTableControl(
                       true, OptimizedRenderInterval);
            // Each table asks the quote server through its own request service (its request ids,
            // data pool and pushes), as the older table module gave its widget one.
            control.RequestService = new RequestService();
            return control;
        }
    }

    /// <summary>
    /// 个股-盘口-表格中心模块
    /// </summary>
    public class WeldalioTableOldModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.WeldalioTableWidget;

        // 创建widget
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new WeldalioTableWidget(this);
        }
    }
}
