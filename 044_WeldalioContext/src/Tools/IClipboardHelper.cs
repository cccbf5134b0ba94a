/*
 * Puts text on the clipboard asynchronously and reports success as a bool.
 */
using System.Threading.Tasks;

namespace Weldalio.Context.Tools
{
    public interface IClipboardHelper : IWeldalioInterface
    {
        Task<bool> SetClipboardText(string text);
    }
}
