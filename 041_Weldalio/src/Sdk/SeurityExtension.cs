using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Classifications of a security by the boards it belongs to (SecurityToBlock): the ST board
    /// and the delisting-consolidation board (退市整理).
    /// </summary>
    public static class SeurityExtension
    {
        public static bool IsStBlock(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.st_block, security);

        public static bool IsSzt(this Security security) => SecurityToBlock.instance.IsInBlock(Blocks.sz_t, security);
    }
}
