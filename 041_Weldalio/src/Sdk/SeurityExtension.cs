using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Classifications of a security by the boards it belongs to (SecurityToBlock): the ST board
    /// the delisting-consolidation board (退市整理), the margin-trading and Stock Connect boards.
    /// </summary>
    public static class SeurityExtension
    {
        public static bool IsStBlock(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.st_block, security);

        public static bool IsSzt(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.sz_t, security);

        /// <summary>A margin-trading (融资融券) security.</summary>
        public static bool IsRzrq(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.rzrq, security);

        /// <summary>A security that the Stock Connect (陆股通) trades.</summary>
        public static bool IsLgt(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.lgt, security);
    }
}
