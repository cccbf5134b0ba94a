/*
 * Exposes a readable and writable Block for implementers bound to one block.
 */
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public interface IBlock
    {
        Block block { get; set; }
    }
}
