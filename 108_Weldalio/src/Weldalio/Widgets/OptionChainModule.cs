/*
 * Ties the OptionChain widget key to the option-chain view. The module holds no state, and each
 * CreateWidget call returns a fresh OptionChainWidget built with its parameterless constructor, so
 * the widgets it creates share nothing through it.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl.Contorls;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Templates;
using Jalsavan.Sdk;
using static Weldalio.Sdk.ModuleModel.WidgetKeys;

namespace Weldalio.Widgets
{
    public class OptionChainModule : ViewableModule
    {
        public OptionChainModule()
        {
        }
        public override string WidgetKey
        {
            get { return OptionChain; }
        }

        public override Widget CreateWidget()
        {
            return new OptionChainWidget();
        }
    }
}
