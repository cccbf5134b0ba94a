namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// A message from the order program, as WeldalioFutureAPI receives it: its type and its text.
    /// </summary>
    public delegate void DelegateReceiveFlightMsg(MsgType msgType, string msg);
}
