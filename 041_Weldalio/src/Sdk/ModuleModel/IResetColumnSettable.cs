/*
 * Declares a contract for resetting a grid column, chosen by board type.
 */
namespace Weldalio.Sdk.ModuleModel
{
    public interface IResetColumnSettable
    {
        void ResetColumn(GridBoardTypes type);
    }
}
