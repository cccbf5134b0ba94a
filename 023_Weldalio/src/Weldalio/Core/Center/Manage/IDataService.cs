using Weldalio.Core.Center.Center;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Core.Center.Manage
{
    /// <summary>
    /// In each refresh round, FilterData picks indexes from the pool. SuccessProcess then receives
    /// the matching responses newest first, or null when none matched.
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// 预处理本地计算的数据
        /// </summary>
        void PreProcess();

        /// <summary>
        /// 根据索引 过滤数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        IEnumerable<DataIndex> FilterData(GetIndexsDto dto);

        /// <summary>
        /// 被查询的数据处理
        /// </summary>
        /// <param name="datas"></param>
        void SuccessProcess(IEnumerable<DataResponse> datas);

        /// <summary>
        /// 实时订阅服务
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        IEnumerable<DataPushJob> SubscribeRealtime(SubScribeDto dto);
    }

    /// <summary>
    /// The constants of the data service's interface.
    /// </summary>
    public static class DataServiceConstants
    {
        public const string LogPrefix = "DataService";
    }
}
