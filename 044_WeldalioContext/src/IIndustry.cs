using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 表示证券行业对象（如申万一级行业，申万二级等）
    /// </summary>
    public interface IIndustry : IReadOnlySecurityGroup
    {
        /// <summary>
        /// 行业指数
        /// </summary>
        Security Security { get; }

        /// <summary>
        /// 父级行业，如果当前是根行业，则此值为null
        /// </summary>
        IIndustry ParentIndustry { get; }

        /// <summary>
        /// 子级节点类型，true表示是行业，false表示是股票
        /// </summary>
        bool ChildIsIndustry { get; }
    }
}
