/*
 * A board widget that keeps no state of its own. The current security, mode, reload and dot3 calls
 * are all forwarded to the layout from GetDefaultLayout, which CreateDefaultLayout builds as a
 * default_layout. Starting the feed does nothing here, while stopping it stops the layout's data
 * service.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Module.SecurityBriefBoard
{
    public class SecurityBriefBoardWidget : Widget, ISecuritySettable, i_mode_settable, i_reload_settable
    {
        /// <summary>
        /// The interface member goes through the public property, so both read and write the same
        /// layout value.
        /// </summary>
        Security ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return GetDefaultLayout().current_security;
            }
            set
            {
                GetDefaultLayout().current_security = value;
            }
        }
        /// <summary>
        /// Always reports true, and any assigned value is discarded.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
                //static
            }
        }

        public SecurityBriefBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout()
        {
            return new default_layout();
        }

        public override void StartDataFeed()
        {
        }
        public override void StopDataFeed()
        {
            GetDefaultLayout().stop_data_service();
        }
        public override void MarketChanged(string market)
        {
            var security = GetDefaultLayout().current_security;
            // Only two-character market codes are compared, and a security flagged as bad never
            // triggers a restart.
            if (market.Length == 2 && !security.IsBad)
            {
                var m = security.Market;
                // The feed restarts only when the code begins at the second character of the
                // market text. For the code "AB", the text "XAB" gives IndexOf 1 and matches, but
                // "ABX" gives 0 and does not.
                if (m.ToString().IndexOf(market) == 1) RestartDataFeed();
            }
        }

        public brief_board_mode_type mode
        {
            get
            {
                // Falls back to 0 when the layout does not implement i_mode_settable, and in that
                // case the setter ignores the value.
                return (GetDefaultLayout() as i_mode_settable)?.mode ?? 0;
            }
            set
            {
                var settable = GetDefaultLayout() as i_mode_settable;
                if (settable != null) settable.mode = value;
            }
        }

        public void Reload(Security security)
        {
            GetDefaultLayout().resload_default_layout(security);
        }
        public void ReSetDot3()
        {
            GetDefaultLayout().reset_dot3();
        }
        public void RegisteredSetDot3()
        {
            GetDefaultLayout().RegisteredSetDot3();
        }
    }
}
