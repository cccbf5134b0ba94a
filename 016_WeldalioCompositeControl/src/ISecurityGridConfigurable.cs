using Weldalio.Sdk.ModuleModel;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 拥有个股数显表格配置能力的组件接口
    /// </summary>
    public interface ISecurityGridConfigurable
    {
        /// <summary>
        /// 设定行头是否能编辑
        /// </summary>
        bool IsHeadEditable { set; }

        /// <summary>
        /// 当前行头列表
        /// </summary>
        RelatedQuotationDefinition[] CurrentHeadList { get; }
    }
}
