/*
 * Contract for objects whose running animation a caller can halt with Stop.
 */
namespace Product.Voyager
{
    interface IAnimationControllable
    {
        void Stop();
    }
}
