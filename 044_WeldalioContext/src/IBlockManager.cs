/*
 * Resolves a block to its security group or user-defined block, and signals system block updates.
 */
using System;
using Block = Weldalio.Core.Block;

namespace Weldalio.Context
{
    public interface IBlockManager : IWeldalioInterface
    {
        IReadOnlySecurityGroup GetSecurityGroup(Block block);

        IUserDefinedBlock GetUserDefinedBlock(Block block);

        event Action SystemBlockUpdated;
    }
}
