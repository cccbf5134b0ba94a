using System;
using System.Collections.Generic;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 最近浏览指标管理器
    /// </summary>
    public interface IRecentSecurityManager : IUserDefinedBlock, IWeldalioInterface
    {
        /// <summary>
        /// 添加最近浏览的指标
        /// </summary>
        event Action OnRecentSecurityChanged;

        /// <summary>
        /// 添加最近浏览的指标
        /// </summary>
        /// <param name="security"></param>
        void AddRecentSecurity(Security security);
        /// <summary>
        /// 删除最近浏览的指标
        /// </summary>
        /// <param name="security"></param>
        void DeleteRecentSecurity(Security security);

        /// <summary>
        /// 移动最近浏览的指标
        /// </summary>
        /// <param name="preSecurity"></param>
        /// <param name="security"></param>
        void UpdateRecentSecurity(Security preSecurity, Security security);

        /// <summary>
        /// 获取最近浏览的指标
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<Security> Securities { get; }
    }
}
