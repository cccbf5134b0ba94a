/*
 * Accepts a data string together with its HuaCodeHead header.
 */
using Weldalio.Context.Misc;
namespace Weldalio.Sdk
{
    public interface IHuaCodeInterface
    {
        void SetData(HuaCodeHead head, string Data);
    }
}
