/*
 * Answers whether a given security belongs to a given block.
 */
using Weldalio.Core;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 判断证券是否属于板块的逻辑
    /// </summary>
    public interface ISecurityToBlock : IWeldalioInterface
    {
        bool IsSecurity(Security sec, Block block);
    }
}
