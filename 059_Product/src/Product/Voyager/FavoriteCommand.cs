
/*
 * Enumerates favorite-panel commands under the command key "FavoriteCommand". Each is tagged with
 * an integer argument from 0 through 8 that matches its position.
 */
namespace Product.Voyager
{
    [AttCommand("FavoriteCommand")]
    public enum FavoriteCommand
    {
        [AttIntArg(0)]
        BlockChanged,

        [AttIntArg(1)]
        Strategy,

        [AttIntArg(2)]
        InterlligentGroup,

        [AttIntArg(3)]
        BlockSameCol,

        [AttIntArg(4)]
        BlockSameColByTitle,

        [AttIntArg(5)]
        MyPosition,

        /// <summary>
        /// RightButtonClick is 6 here, while the block bar's member of the same name is 22.
        /// </summary>
        [AttIntArg(6)]
        RightButtonClick,

        [AttIntArg(7)]
        ShowBlockManagerSet,

        [AttIntArg(8)]
        StarsSkyButtonClick
    }
}
