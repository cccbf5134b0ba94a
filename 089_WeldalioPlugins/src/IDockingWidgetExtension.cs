/*
 * Sets a docking widget's header to its security code followed by the quoted security name, which
 * comes from the cached real-time quote request. Only widgets that carry a valid security and
 * already sit in a docking layout are handled. Any other widget keeps its header unchanged.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    using Weldalio.Api.Quotes.Cache;
    using Weldalio.Context;
    using Weldalio.Core;
    using Weldalio.DataModel.Business;
    using Weldalio.LayoutManager.Interface;
    using Weldalio.Sdk;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public static class IDockingWidgetExtension
    {
        public static async Task DefaultGetNameAsync(this IDockingWidget dockingWidget)
        {
            if (dockingWidget is ISecuritySettable securitySettableWidget)
            {
                var security = securitySettableWidget.Security;
                if (dockingWidget.DockingLayout != null && !Security.IsNullOrBad(security))
                {
                    //周期压缩类组件是不可见的，没看过
                    if (dockingWidget is ICustomBusiness customBusiness && customBusiness.IsVisible == false)
                    {
                        // A widget that reports IsVisible as false returns before any quote
                        // request is made.
                        return;
                    }
                    var result = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security },
                        new List<QuoteField> { QuoteFields.security_name });

                    var replyData = new RealtimeReplyDataWithCache(result).Data;
                    // One security was requested, so only the first row is read. A null reply or
                    // an empty row set leaves the header untouched.
                    var row = replyData?.Values.FirstOrDefault();
                    if (row != null && row.TryGetValue(QuoteFields.security_name, out object value))
                    {
                        // For example, code 600000 with the name value ABC gives the header
                        // "600000 ABC".
                        var name = $"{security.Code} {value}";
                        dockingWidget.DockingLayout?.SetHeaderText(name);
                    }
                }
            }
        }
    }
}
