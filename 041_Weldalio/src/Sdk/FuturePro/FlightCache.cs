using System;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// The order program's state as this client knows it. The order program (Ctp.App, started by
    /// FutureOrderHelper) reports it over WeldalioFutureAPI's UDP link; Listen hands those messages
    /// to OnFlightMsg, which keeps flightState. FutureOrderHelper resets it to NotStart when the
    /// program is no longer running.
    /// </summary>
    public static class FlightCache
    {
        /// <summary>
        /// Key in KeyboardElfResultCastArgs.extra_params that marks a cast coming from the order
        /// program's own linkage, which is not sent back to it.
        /// </summary>
        public const string Flight = "Flight";

        public static FlightState flightState = FlightState.NotStart;

        /// <summary>
        /// Condition orders (the chart's condition lines) can be placed: the program is signed in.
        /// </summary>
        public static bool EnableCondition => flightState == FlightState.Logined;

        /// <summary>
        /// Follows the order program's reports on this link; calling it again does not add a second
        /// handler.
        /// </summary>
        public static void Listen(WeldalioFutureAPI api)
        {
            api.OnReceiveFlightMsg -= OnFlightMsg;
            api.OnReceiveFlightMsg += OnFlightMsg;
        }

        /// <summary>
        /// ChangeFlightState carries the new state's number; TradeConnected (login succeeded) is
        /// Logined and TradeDisConnected (login failed) NotLogin. LinePositionRecive, the answer to
        /// the position-line request, carries the positions and resting orders that
        /// FutureOrderHelper parses. Other messages leave the state.
        /// </summary>
        public static void OnFlightMsg(MsgType msgType, string msg)
        {
            switch (msgType)
            {
                case MsgType.ChangeFlightState:
                    if (int.TryParse(msg, out int state) && Enum.IsDefined(typeof(FlightState), state))
                        flightState = (FlightState)state;
                    break;
                case MsgType.TradeConnected:
                    flightState = FlightState.Logined;
                    break;
                case MsgType.TradeDisConnected:
                    flightState = FlightState.NotLogin;
                    break;
                case MsgType.LinePositionRecive:
                    FutureOrderHelper.RecivePositionAndResting(msg);
                    break;
            }
        }
    }
}
