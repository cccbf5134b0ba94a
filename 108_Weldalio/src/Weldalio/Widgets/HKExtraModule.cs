/*
 * Module that reports the HkExtra widget key and, when the host asks for its widget, creates an
 * HkExtraWidget owned by this module.
 */
namespace Weldalio.Widgets
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using static Weldalio.Sdk.ModuleModel.WidgetKeys;

    /// <summary>
    /// 个股港股额外栏位
    /// </summary>
    public class HKExtraModule : ViewableModule
    {
        public override string WidgetKey => HkExtra;

        // 创建widget
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new HkExtraWidget(this);
        }
    }
}
