namespace Weldalio.Sdk.ModuleModel
{
    public interface IBoardHeight
    {
        /// <summary>
        /// Height the board needs.
        /// </summary>
        double GetBoardHeight();
    }
}
