/*
 * Hosts the danmaku bar as a module widget. Each controller request builds a new
 * danmaku_controller, which reads the security set here through ISecuritySettable, and the
 * data-feed calls show or hide the shared DanmakuInstance.instance.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Module.Danmaku
{
    public class DanmakuWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritySettable
    {
        /// <summary>
        /// Stays Security.BadSecurity until the framework assigns a security through the interface
        /// property.
        /// </summary>
        private Security _security = Security.BadSecurity;

        public DanmakuWidget(ViewableModule parent_module) : base(parent_module) { }

        public override WidgetController CreateController()
        {
            return new danmaku_controller(this);
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            // The default layout gets its own new controller rather than reusing an existing one.
            return new WidgetLayout { Content = this.CreateController() };
        }

        #region ISecuritySettable Members

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return _security;
            }

            set
            {
                _security = value;
            }
        }

        #endregion

        public override void StartDataFeed()
        {
            DanmakuInstance.instance.show_danmaku(false);
        }

        public override void StopDataFeed()
        {
            DanmakuInstance.instance.hide_danmaku(false);
        }

        public override void MarketChanged(string market)
        {
        }
    } //class DanmakuWidget
}
