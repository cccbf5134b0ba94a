/*
 * Builds a page protocol for a security and its name, and sends XML message text.
 */
namespace Weldalio.Context.Misc
{
    public interface INotifyLadingTrading
    {
        void CreateNotifyPageProtocol(string pageName, Core.Security code, string name);

        void SendMessage(string XmlData);
    }
}
