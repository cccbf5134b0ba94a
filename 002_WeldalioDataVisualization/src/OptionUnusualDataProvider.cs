using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Util;

using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 期权专属数据
    /// </summary>
    public class OptionUnusualDataProvider
    {
        /// <summary>
        ///  全部期权异动数据结构
        /// </summary>
        public ConcurrentDictionary<long, OptionWatchAssistItemModel> AllWatchDataCacheDic { get; set; } = new ConcurrentDictionary<long, OptionWatchAssistItemModel>();
        /// <summary>
        ///  期权异动数据的时间队列
        /// </summary>
        public List<long> AllDateTimeList { get; set; } = new List<long>();
        /// <summary>
        /// 当前期权异动数据的信息数据
        /// <公告时间，结构<字段id，返回值的类Icellmodel>>
        /// </summary>
        public ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>> UnusualAllDisplayedData { get; } = new ConcurrentDictionary<long, ConcurrentDictionary<uint, IPaintGridCellModel>>();
    }
}
