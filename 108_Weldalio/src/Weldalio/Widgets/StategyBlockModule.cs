using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Binds the strategy block widget key to a new StategyBlockWidget for each call.
    /// </summary>
    public class StategyBlockModule : ViewableModule
    {
        public override string WidgetKey { get { return WidgetKeys.StategyBlockSelectedSecurities; } }

        public override Widget CreateWidget()
        {
            return new StategyBlockWidget(this);
        }
    }
}
