/*
 * Single-method contract that passes a Block to SelectedBlock.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IFavoriteBlockSettable
    {
        void SelectedBlock(Block block);
    }
}
