/*
 * Single-method contract for a component that integrates itself through IntegrateInto.
 */
namespace Weldalio.Sdk
{
    public interface Integrate
    {
        void IntegrateInto();
    }
}
