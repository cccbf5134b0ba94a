/*
 * Lets a component take a brush resource key for its color.
 */
namespace Weldalio.Context
{
    public interface IColorSettable
    {
        string BrusheKey { get; set; }
    }
}
