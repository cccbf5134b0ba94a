/*
 * Declares two grid states: Nomal is zero, GridSecuritesChanging is one.
 */
namespace Module.SecurityGrid
{
    public enum GridState
    {
        Nomal,

        GridSecuritesChanging,
    }
}
