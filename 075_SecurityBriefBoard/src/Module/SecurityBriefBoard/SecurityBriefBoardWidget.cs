/*
 * Provides a widget that passes security, mode, reload and data-feed requests on to its default
 * layout, which holds the actual state. CreateDefaultLayout supplies that layout, and every member
 * reads or writes through GetDefaultLayout rather than storing state itself.
 */
using System;
using Weldalio.Sdk;

using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Module.SecurityBriefBoard
{
    public class SecurityBriefBoardWidget : Widget, ISecuritySettable, i_mode_settable, i_reload_settable
    {
        /// <summary>
        /// The interface property forwards to the public one, so both read and write the layout's
        /// current security.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get
            {
                return this.GetDefaultLayout().current_security;
            }
            set
            {
                this.GetDefaultLayout().current_security = value;
            }
        }
        public SecurityBriefBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new default_layout();
        }

        /// <summary>
        /// Nothing is started here; only stopping is passed on to the layout.
        /// </summary>
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
            this.GetDefaultLayout().stop_data_service();
        }

        public override void MarketChanged(string market)
        {
            Security security = this.GetDefaultLayout().current_security;
            // A restart happens only for a two-character market and a security that is not bad,
            // when the code first appears at index 1 of the security's market text: "AB" matches
            // "XAB" but not "ABX".
            if (market.Length == 2 && !security.IsBad)
            {
                if(security.Market.ToString().IndexOf(market)==1)
                this.RestartDataFeed();
            }
        }

        public brief_board_mode_type mode
        {
            get
            {
                // Falls back to the enum default when the layout lacks mode support; in that case
                // the setter drops the value without error.
                return (this.GetDefaultLayout() as i_mode_settable)?.mode ?? default(brief_board_mode_type);
            }
            set
            {
                i_mode_settable settable = this.GetDefaultLayout() as i_mode_settable;
                if (settable != null)
                {
                    settable.mode = value;
                }
            }
        }

        public void Reload(Security security)
        {
            this.GetDefaultLayout().resload_default_layout(security);
        }
        public void ReSetDot3()
        {
            this.GetDefaultLayout().reset_dot3();
        }

        public void RegisteredSetDot3()
        {
            this.GetDefaultLayout().RegisteredSetDot3();
        }
    }
}
