namespace Weldalio.Widgets
{
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using static Weldalio.Sdk.ModuleModel.WidgetKeys;

    /// <summary>Module of highlight for the bar of stock detail.</summary>
    public class HighlightModule : ViewableModule
    {
        /// <summary>
        /// Maps the highlight widget key to HighlightWidget.
        /// </summary>
        public override string WidgetKey => Highlight;

        // 创建widget
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new HighlightWidget(this);
        }
    }
}
