/*
 * Starts the trade client, passing it the cursel string as given.
 */
namespace Weldalio.Context.Misc
{
    public interface ITradeClientController : IWeldalioInterface
    {
        void StartTradeClient(string cursel);
    }
}
