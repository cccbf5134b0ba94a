using System.Collections.Generic;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 自定义组合指标，对外提供增删改查功能
    /// </summary>
    public interface ISelfBlock : IUserDefinedBlock
    {
        /// <summary>
        /// 组合名称   
        /// </summary>
        string BlockName { get; set; }

        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="securities"></param>
        void UpdateSecurities(IEnumerable<Security> securities);

        /// <summary>
        /// 添加
        /// </summary>
        void AddSecurity(Security security);

        /// <summary>
        /// 批量添加
        /// </summary>
        void AddSecurities(IEnumerable<Security> securities);

        /// <summary>
        /// 删除
        /// </summary>
        void DeleteSecurity(Security security);

        /// <summary>
        /// 批量删除
        /// </summary>
        void DeleteSecurities(IEnumerable<Security> securities);

        /// <summary>
        /// 移动至开头
        /// </summary>
        void MoveSecuritiesToTop(IEnumerable<Security> securities);

        /// <summary>
        /// 移动至末尾
        /// </summary>
        void MoveSecuritiesToBottom(IEnumerable<Security> securities);

        /// <summary>
        /// 移动至某股票后
        /// </summary>
        void MoveSecuritiesAfter(Security security, Security refSecurity);

        /// <summary>
        /// 移动至某股票前
        /// </summary>
        void MoveSecuritiesBefore(Security security, Security refSecurity);
    }
}
