using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Hevo数据提供者集合的实现类，负责将各类数据提供者组合在一起
    /// 该类作为数据访问层的门面模式实现，提供统一的数据访问接口
    /// </summary>
    internal class WeldalioDataProviders : IDataProviders
    {
        /// <summary>
        /// 获取或设置资讯查询数据提供者
        /// 负责处理资讯相关的数据访问请求
        /// </summary>
        public IQueryNewsProvider QueryNewsProvider { get; set; }
        
        /// <summary>
        /// 获取或设置HTTP请求数据提供者
        /// 负责处理HTTP相关的数据访问请求
        /// </summary>
        public IHttpProvider HttpProvider { get; set; } = new WeldalioHttpProvider();

        /// <summary>
        /// 获取或设置热门概念查询数据提供者
        /// 负责处理热门概念相关的数据访问请求
        /// </summary>
        public IQueryHotDiagramProvider QueryHotDiagramProvider { get; set; }

        /// <summary>
        /// 获取或设置涨停统计数据提供者
        /// 负责处理涨停统计相关的数据访问请求
        /// </summary>
        public IQueryLimitUpperProvider QueryLimitUpperProvider { get; set; }


        /// <summary>
        /// 获取或设置伏药数据提供者
        /// 负责处理伏药高频异动信息相关的数据访问请求
        /// </summary>
        public ITelsatixDataProvider TelsatixDataProvider { get; set; }
        /// <summary>
        /// Unlike the other providers, this one carries no description; it is left null until
        /// something assigns it, as are all providers here except HttpProvider.
        /// </summary>
        public IQueryFinanceDataProvider FinanceDataProvider { get; set; }

        /// <summary>
        /// 获取或设置关键提醒数据提供者
        /// 负责处理关键提醒信息相关的数据访问请求
        /// </summary>
        public IQueryKeyRemindersProvider QueryKeyRemindersProvider { get; set; }

        /// <summary>
        /// 获取或设置量价分布数据提供者
        /// 负责处理量价分布信息相关的数据访问请求
        /// </summary>
        public IQueryVolumeProfileProvider QueryVolumeProfileProvider { get; set; }

        /// <summary>
        /// 获取或设置云图数据提供者
        /// 负责处理云图信息相关的数据访问请求
        /// </summary>
        public IQueryCloudMapProvider QueryCloudMapProvider { get; set; }
    }
}
