using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// 由系统预定义的block，不能被删除，删除的话mainflag不能保证。
    /// </summary>
    public interface ISystemBlock
    {
        /// <summary>
        /// 板块
        /// </summary>
        public Block Block { get; }

        /// <summary>
        /// 在系统block中的数据
        /// </summary>
        public IReadOnlySecurityGroup SecurityGroup { get; }
    }
}
