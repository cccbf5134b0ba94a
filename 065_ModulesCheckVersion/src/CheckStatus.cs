/*
 * Defines seven status values for checking and updating; default(CheckStatus) is CheckStart (0),
 * not None.
 */
namespace Modules.CheckVersion
{
    public enum CheckStatus
    {
        CheckStart,
        CheckFailed,
        CheckSucess,
        Updateing,
        UpdateFailed,
        UpdateSucess,
        None,
    }
}
