/*
 * Declares a single Stop method for components whose animation can be halted.
 */
namespace Product.B2B
{
  public interface IAnimationControllable
  {
    void Stop();
  }
}
