using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 特别关注管理
    /// </summary>
    public interface ISpecialAttentionManager : IUserDefinedBlock, IWeldalioInterface
    {
        /// <summary>
        /// 特别关注证券列表
        /// </summary>
        IReadOnlyList<Security> AttentionSecurities { get; }

        /// <summary>
        /// 增加特别关注证券
        /// </summary>
        /// <param name="securities"></param>
        void AddSecurities(IEnumerable<Security> securities);

        /// <summary>
        /// 移除特别关注证券
        /// </summary>
        /// <param name="securities"></param>
        void RemoveSecurities(IEnumerable<Security> securities);

        /// <summary>
        /// 清除关注列表
        /// </summary>
        void ClearAllAttention();

        /// <summary>
        /// 判断证券是否在关注列表
        /// </summary>
        bool HasAttention(Security security);

        /// <summary>
        /// 关注列表变化通知
        /// </summary>
        event AttentionChangedEvent AttentionChanged;
    }
}
