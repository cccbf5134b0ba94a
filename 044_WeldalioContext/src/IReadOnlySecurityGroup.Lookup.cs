/*
 * Read-side lookup for a security group: its count, an optional parent group, and a try-get of a
 * security by unsigned code.
 */
using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// symbol组的查询接口
    /// </summary>
    public partial interface IReadOnlySecurityGroup
    {
        public int Count { get; }

        public IReadOnlySecurityGroup? Parent { get; }

        public bool TryGetSecurity(uint code, out Security? security);
    }
}
