using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Module of the realtime analysis widget
    /// </summary>
    public class BreakingNewsModule : ViewableModule
    {
        #region Properties

        /// <summary>
        /// Widget unique keywords
        /// </summary>
        public override string WidgetKey => WidgetKeys.RealtimeAnalysis;

        /// <summary>
        /// Default style of the widget.
        /// </summary>
        public override Widget CreateWidget()
        {
            // Each call builds a new widget bound to this module.
            return new BreakingNewsWidget(this);
        }

        #endregion Properties
    }
}
