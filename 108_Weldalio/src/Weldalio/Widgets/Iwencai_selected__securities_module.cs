/*
 * Registers the Iwencai selected-securities widget with the module model by supplying its widget
 * key and building the widget that belongs to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Windows;
using HOP.SDK.Localization;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Net.Http;
using Weldalio.Api.Quotes;
using HOP.SDK.ThirdPartyIntegration;

namespace Weldalio.Widgets
{
    public class Iwencai_selected__securities_module : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.IwencaiSelectedSecurities;

        public override Widget CreateWidget()
        {
            // The widget receives this module instance, so each widget it creates is tied to the
            // module that made it.
            return new Iwencai_selected_securites_Widget(this);
        }
    }
}
