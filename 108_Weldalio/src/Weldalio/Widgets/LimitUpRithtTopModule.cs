/*
 * Module registered under the small-widget key. Its CreateWidget returns a new
 * LimitUpRightTopWidget, an empty keyed container that is filled through AddWidgets.
 */
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Controls;
using System.Windows.Forms;
using Weldalio.Resource.Cursors;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class LimitUpRithtTopModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.SmallWidget;
            }
        }

        public override Widget CreateWidget()
        {
            return new LimitUpRightTopWidget(this);
        }
    }
}
