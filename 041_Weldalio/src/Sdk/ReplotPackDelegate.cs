/*
 * Parameterless void delegate: invoking it passes no data, only the signal itself.
 */
namespace Weldalio.Sdk
{
    public delegate void ReplotPackDelegate();
}
