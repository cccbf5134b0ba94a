/*
 * Takes code strings through HandleHuaCode and announces received codes with a HuaCodeHead and a
 * string.
 */
using Weldalio.Core;

#nullable enable
namespace Weldalio.Context.Misc
{
    public interface IHuaCodeManager : IWeldalioInterface
    {
        event System.Action<HuaCodeHead, string> HuaCodeReceived;

        void HandleHuaCode(string value, bool force, bool IsFromNotifiCenter = false);
    }
}
#nullable restore
