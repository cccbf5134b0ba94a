using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    /// <summary>
    /// 自选股管理器，提供对自选股增删改查功能
    /// 自选股与组合指标的数据在同一结构存储，且仅对用户暴露一个自选股板块
    /// </summary>
    public interface ISelfStockManager : IUserDefinedBlock, IWeldalioInterface
    {
        /// <summary>
        /// 每个团队最大的自选股票数目
        /// 如果达到数目，添加操作无效
        /// </summary>
        int MaxCountOfSecurityInBlock { get; }

        /// <summary>
        /// 新版树形板块中的自选股分组
        /// </summary>
        IReadOnlySecurityGroup NewTreeBoardSelfStockGroup { get; }

        /// <summary>
        /// 获取自选股数据，只是浅拷贝的删除操作，不能应用到更新数据
        /// </summary>
        Task<List<Security>> GetAllSecurities();

        /// <summary>
        /// 添加自选股
        /// </summary>
        /// <param name="security"></param>
        /// <param name="addToBegin">是否是添加在队首</param>
        void AddSecurity(Core.Security security, bool addToBegin = true);

        /// <summary>
        /// 添加多个自选股
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="addToBegin"></param>
        void AddSecurities(IEnumerable<Core.Security> securities, bool addToBegin = true);

        /// <summary>
        /// 删除某只证券
        /// </summary>
        /// <param name="security"></param>
        void RemoveSecurity(Core.Security security);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="securities"></param>
        void RemoveSecurities(IEnumerable<Core.Security> securities);

        /// <summary>
        /// 是否属于该分类
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        bool Contains(Security security);

        /// <summary>
        /// 证券排序,调到某只证券的前面
        /// </summary>
        /// <param name="refSecurity"></param>
        /// <param name="securities"></param>
        void MoveSecuritiesBefore(Core.Security refSecurity, IEnumerable<Core.Security> securities);

        /// <summary>
        /// 自选股排序,调到某只证券的后面
        /// </summary>
        /// <param name="refSecurity"></param>
        /// <param name="securities"></param>
        void MoveSecuritiesAfter(Core.Security refSecurity, IEnumerable<Core.Security> securities);

       
        //
        // 数据变化的通知事件
        // sender, 添加的, 删除的
        //
        // 只允许总线建固定的线程中访问
        //        
        event Action<object, IEnumerable<Core.Security>, IEnumerable<Core.Security>> OnSecurityChanged;
        
        //
        // 当自选股批量变化的时候触发该事件
        //
        // 只允许总线建固定的线程中访问
        //
        event Action<object> OnAllSecuritiesChanged;
        
        //
        // 顺序调整的时候回调该函数
        //
        // 只允许总线建固定的线程中访问
        //
        event Action<object> OnSecuritiesOrderChanged;

        #region 历史版本管理

        /// <summary>
        /// 获取所有历史版本
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<SelfStockVersion>> GetAllVersions();

        /// <summary>
        /// 回退至指定版本
        /// </summary>
        /// <param name="version">版本号</param>
        /// <returns></returns>
        Task<bool> RevertSelfStockTo(SelfStockVersion version);
        #endregion
    }
}
