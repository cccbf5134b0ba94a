/*
 * Declares a two-value enum, OutRoom and InRoom, with no logic.
 */
namespace Module.LiveShow
{
    public enum AnchorCardMode
    {
        OutRoom,
        InRoom
    }
}
