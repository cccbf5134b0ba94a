/*
 * Enumerates limit states, from None through the catch-all member All.
 */
namespace Weldalio.Sdk
{
    public enum LimitState
    {
        None,
        Up,
        Down,
        Upwarp,
        UpwarpFall,
        Bomb,
        BombFall,
        All,
    }
}
