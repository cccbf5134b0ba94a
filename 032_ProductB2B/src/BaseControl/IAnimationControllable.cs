/*
 * A contract with a single Stop method that implementers use to halt.
 */
namespace Product.B2B.BaseControl
{
    public interface IAnimationControllable
    {
        void Stop();
    }
}
