/*
 * Forwards single and bulk additions of securities to the SDK's static SelfStockHelper, with the
 * overload chosen by argument type and no state kept here.
 */
using Weldalio.Core;
using Weldalio.Util;
using System.Collections.Generic;
using SdkSelfStockHelper = Weldalio.Sdk.SelfStockExtention.SelfStockHelper;

namespace Weldalio.Context.Misc
{
    internal class SelfStockHelper : Singleton<SelfStockHelper>, ISelfStockHelper
    {
        public void AddSecurity(Security code)
        {
            SdkSelfStockHelper.AddSecurity(code);
        }

        public void AddSecurity(List<Security> codes)
        {
            SdkSelfStockHelper.AddSecurity(codes);
        }
    }
}
