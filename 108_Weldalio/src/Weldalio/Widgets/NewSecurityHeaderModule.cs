using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The new security header (the super trader page's tape header asks it by key).
    /// </summary>
    public class NewSecurityHeaderModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.NewSecurityHeader;
            }
        }

        /// <summary>
        /// Returns a new NewSecurityHeaderWidget per call, bound to this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new NewSecurityHeaderWidget(this);
        }
    }
}
