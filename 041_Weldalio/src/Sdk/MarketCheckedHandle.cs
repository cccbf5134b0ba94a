/*
 * Callback reporting a market name together with an isRight flag.
 */
namespace Weldalio.Sdk
{
    public delegate void MarketCheckedHandle(string Market, bool isRight);
}
