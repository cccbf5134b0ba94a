using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// A security picked in a table's search box, with the block it was found in and whether the
    /// table should locate it by that block.
    /// </summary>
    public delegate void SelectedSecurity(Security security, Block block, bool locationByBlock);
}
