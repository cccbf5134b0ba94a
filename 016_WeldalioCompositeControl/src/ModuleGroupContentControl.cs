/*
 * Wraps one element as its content and writes a performance log entry each time a named instance
 * renders.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core.DataModel;
using Weldalio.UI.Controls;
using Weldalio.Util;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.CompositeControl
{
    public class ModuleGroupContentControl : ContentControl, Weldalio.Sdk.ModuleModel.IModuleGroup
    {

        public ModuleGroupContentControl(FrameworkElement child)
        {
            this.Content = child;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Unnamed instances log nothing. The entry records Name and ActualHeight on every
            // render pass, not just the first.
            if (!string.IsNullOrEmpty(Name))
            {
                LogHelper.Quote.PerformanceLog(string.Format("触发 {0} 加载完毕事件,控件高度{1}", Name, ActualHeight));
            }
        }
    }
}
