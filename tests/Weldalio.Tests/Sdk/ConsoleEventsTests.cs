using System;
using Jalsavan.Sdk;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// AppService.ConsoleEvent is the ConsoleEvents hub under another name: 016's DrawLineShareHelper
    /// raises the community tab through it with the security's market and code strings, and a
    /// listener on ConsoleEvents hears that security.
    /// </summary>
    public class ConsoleEventsTests
    {
        [Fact]
        public void CommunityTabRaisedThroughConsoleEventReachesConsoleEventsListeners()
        {
            var security = new Security("USHA600000");
            Security heard = null;
            bool shown = false;
            Action<bool, Security> listen = (show, s) => { shown = show; heard = s; };
            ConsoleEvents.OpenCommunityTabEvent += listen;
            try
            {
                AppService.ConsoleEvent.InvokeOpenCommunityTabEvent(true, security.Market.ToString(), security.Code.ToString());
            }
            finally
            {
                ConsoleEvents.OpenCommunityTabEvent -= listen;
            }

            Assert.True(shown);
            Assert.Equal(security, heard);
        }
    }
}
