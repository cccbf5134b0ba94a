using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The security a layout shows.
    /// </summary>
    public partial class WidgetLayout
    {
        private Security _current_security;

        /// <summary>
        /// The security the layout's widgets show; setting another one tells the layout through
        /// on_security_changed.
        /// </summary>
        public Security current_security
        {
            get => _current_security;
            set
            {
                if (Equals(_current_security, value))
                    return;
                _current_security = value;
                on_security_changed(value);
            }
        }

        /// <summary>
        /// The security of the layout as a tab page of a widget.
        /// </summary>
        public Security LayoutSecurity
        {
            get => current_security;
            set => current_security = value;
        }

        /// <summary>
        /// Passes a new security on to the widgets of the layout's link group.
        /// </summary>
        public virtual void on_security_changed(Security security)
        {
            foreach (var settable in Util.LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(this))
            {
                if (settable is IGroupable groupable && groupable.CastGroup != WidgetGroups.InLayout)
                    continue;
                settable.Security = security;
            }
        }

        /// <summary>
        /// Rebuilds the default layout for a security.
        /// </summary>
        public virtual void resload_default_layout(Security security)
        {
            current_security = security;
        }
    }
}
