/*
 * Registers the security brief module, which reports its widget key and creates a
 * SecurityBriefWidget bound to itself, so the host can build that widget on demand.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Api.Datalogic;
using Weldalio.Sdk;
using DataRepository;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Table;
using DataModel;

namespace Weldalio.Widgets
{
    public class SecurityBriefModule : ViewableModule
    {
        public override Widget CreateWidget()
        {
            return new SecurityBriefWidget(this);
        }
        public override string WidgetKey
        {
            get { return WidgetKeys.SecurityBrief; }
        }
    }
}
