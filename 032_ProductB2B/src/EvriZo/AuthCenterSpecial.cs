/*
 * Builds a query-string fragment to append, chosen from the routing type of the shared auth
 * manager's helper.
 */
namespace Product.B2B.EvriZo
{
    using System.Collections.Generic;

    public class AuthCenterSpecial : IAuthCenterSpecial
    {
        public string GetSpecialAuthStr()
        {
            var result = string.Empty;
            var helper = AuthCenterB2BManager.Manager.Helper;
            // A null helper, or any routing type outside the two listed, leaves the result empty;
            // otherwise the fragment starts with an ampersand so it can be appended to an existing
            // query.
            if (helper != null && this.QueryVipSiteTypes.Contains(helper.RoutingType))
            {
                result = "&query_vip_site=1&verify_pass=1";
            }

            return result;
        }

        private List<TradeRoutingTypes> QueryVipSiteTypes { get; } =
            new List<TradeRoutingTypes> { TradeRoutingTypes.WT_ROUTER_SERVER, TradeRoutingTypes.XY_ROUTER_SERVER };
    }
}
