using System;

namespace Product.B2B
{
    /// <summary>
    /// Where the order client's trade token (asked for by <see cref="TradeCommandsB2B.RequestTradeToken"/>)
    /// is handed to the pages waiting for it: the business pages' token reply (<see cref="BusinessPage.ReceivedToken"/>).
    /// </summary>
    public static class TradeTokenReplyNotify
    {
        public static void RegisterEvent(Action<string> handler)
        {
            BusinessPage.TokenReplyEvent += handler;
        }

        public static void UnRegisterEvent(Action<string> handler)
        {
            BusinessPage.TokenReplyEvent -= handler;
        }
    }
}
