#nullable enable
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// Common shape of user-edited blocks: SecurityGroup gives read-only lookup by code, while
    /// GetSecurities returns a List.
    /// </summary>
    public interface IUserDefinedBlock
    {
        /// <summary>
        /// 板块
        /// </summary>
        public Block Block { get; }

        /// <summary>
        /// 在自定义block中的数据
        /// </summary>
        public IReadOnlySecurityGroup SecurityGroup { get; }

        /// <summary>
        /// 获得板块数据
        /// </summary>
        /// <returns></returns>
        public List<Security> GetSecurities();

        /// <summary>
        /// 板块数据
        /// </summary>
        event System.Action SecurityListChanged;
    }
}
#nullable restore
