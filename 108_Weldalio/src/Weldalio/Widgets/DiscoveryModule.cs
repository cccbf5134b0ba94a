/*
 * Two modules that each create their widget: one for discovery, and one for a web browser page
 * with a fixed title and icon key.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 发现-发现
    /// </summary>
    public class DiscoveryModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.Discovery;

        public override Widget CreateWidget()
        {
            return new global::Weldalio.Widgets.DiscoveryWidget(this);
        }
    }

    /// <summary>
    /// 发现-网页浏览器
    /// </summary>
    public class DiscoveryWebBrowerModule : ViewableModule
    { 
        public override string WidgetTitle { get => "网页"; }

        public override string WidgetImgKey { get => "DrawingGroup.Language"; }

        public override string WidgetKey => WidgetKeys.DiscoveryWebBrower;

        /// <summary>
        /// Unlike CreateWidget, the default widget has its embedded web control navigated to a
        /// fixed home page before it is returned.
        /// </summary>
        public override Widget CreateDefaultWidget()
        {
            var result = new WebBrowerWidget(this);
            
            ((IGetCefWebControl)result).GetCefWebControl().Navigate("http://home.example/");

            return result;
        }

        public override Widget CreateWidget()
        {
            // Returns a browser widget with no page loaded.
            return new WebBrowerWidget(this);
        }
    }
}
