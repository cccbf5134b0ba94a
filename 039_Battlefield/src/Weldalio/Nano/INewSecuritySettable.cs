/*
 * Contract for objects that expose a settable Security value.
 */
using Weldalio.Core;

namespace Weldalio.Nano
{
    public interface INewSecuritySettable
    {
        Security security { get; set; }
    }
}
