/*
 * Input devices numbered 0 to 3, with None as the last value.
 */
namespace Weldalio.Context
{
    public enum BratenorInputDevice
    {
        Mouse = 0,
        KeyBorad = 1,
        TouchPad = 2,
        None = 3,
    }
}
