/*
 * Defines a viewable module that builds a brief-board widget, and the widget itself, which is a
 * thin wrapper over a child layout. The module reports its widget key and creates a widget bound
 * to itself. The widget constructor sets Child to a new default_layout. Security, mode, stop and
 * reload calls are then forwarded to that child through casts. A market change restarts the data
 * feed only when it matches the layout's security.
 */
using System;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Context;
using Weldalio.Api.Datalogic;
using Weldalio.Sdk;
using DataRepository;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    public class CaiReport
    {
        public string Date { get; set; }
        public string Url { get; set; }
    }

    public class SecurityBriefBoardModule : ViewableModule
    {
        public override string WidgetKey
        {
            get { return WidgetKeys.SecurityBriefBoard; }
        }
        public override Widget CreateWidget()
        {
            return new SecurityBriefBoardWidget(this);
        }
    }

    public class SecurityBriefBoardWidget : Widget, ISecuritySettable, i_mode_settable , i_reload_settable
    {
        #region ISecuritySettable Members

        public Security Security
        {
            get
            {
                // Relies on Child being a WidgetLayout, as the constructor sets it.
                return (Child as WidgetLayout).LayoutSecurity;
            }
            set
            {
                (Child as WidgetLayout).LayoutSecurity = value;
            }
        }
        #endregion

        public override bool isLogicSealMember
        {
            // Always reports true; the setter discards any assigned value.
            get => true;
            set
            {
            }
        }
        
        public SecurityBriefBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = CreateDefaultLayout();
        }

        public System.Windows.FrameworkElement CreateDefaultLayout() {
            return new default_layout();
        }

        public override void StartDataFeed()
        {
        }
        
        public override void StopDataFeed()
        {
            (Child as WidgetLayout).stop_data_service();
        }

        public override void MarketChanged(string market)
        {
            Security sec = (Child as WidgetLayout).LayoutSecurity;
            // Restarts only for a two-character market found at index 1 of the security's market
            // text, e.g. market "AB" against "XAB" gives IndexOf 1.
            if(market.Length == 2 && !Security.IsNullOrBad(sec)&& sec.Market.ToString().IndexOf(market)==1)
                base.RestartDataFeed();
        }
        public BriefBoardType mode {
            // Falls back to default(BriefBoardType) when the child has no mode.
            get { return (Child is i_mode_settable) ? (Child as i_mode_settable).mode : default(BriefBoardType); }
            set {
                // Assignments are silently dropped when the child cannot take a mode.
                if (Child is i_mode_settable)
                    (Child as i_mode_settable).mode = value;
            }
        }

        public void Reload(Security security)
        {
            (Child as default_layout).resload_default_layout(security);
        }
    }
}
