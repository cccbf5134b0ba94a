using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Common
{
    /// <summary>
    /// Stand-in for the ad and operations service's lists. The ad links, the quit dialog's ads and
    /// the control switches come from that service, which is not reached here: each load answers no ad
    /// (nothing is added) and writes that to the log. The open-account page is 016's stand-in.
    /// </summary>
    public partial class AdRequester
    {
        public Task InitAdLink() => NoAdService("ad links");

        /// <summary>The ad links loaded so far (none while the service is not reached); Voyager's status bar asks for them.</summary>
        public List<Link> GetLinks() => links;

        public Task InitQuitData() => NoAdService("quit dialog ads");

        public Task RefreshControlAccess() => NoAdService("control switches");

        public static void ShowOpenAccountWindow()
        {
            Weldalio.CompositeControl.TradeAccountMenu.ShowOpenAccountWindow();
        }

        private static Task NoAdService(string what)
        {
            Weldalio.Core.Protocols.Logger.Info("[AdRequester] " + what + " asked: the ad service is not reached, no ad");
            return Task.CompletedTask;
        }
    }
}
