/*
 * Pairs a per-security table of field values with a list of RealTimeDispatchInfo entries. Both are
 * plain settable properties that start as null, and this class never creates either collection.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Core.DataModel.Cache
{
    public class RequestRealTimeDispatchInfo
    {
        private Dictionary<Security, Dictionary<Field, object>> _cacheInfos;
        private List<RealTimeDispatchInfo> _realTimeInfos;

        /// <summary>
        /// 取得或设置实时行情定制内容
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> CacheInfos
        {
            get { return _cacheInfos; }
            set { _cacheInfos = value; }
        }

        /// <summary>
        /// 取得或设置实时行情定制内容
        /// </summary>
        public List<RealTimeDispatchInfo> RealTimeInfos
        {
            get { return _realTimeInfos; }
            set { _realTimeInfos = value; }
        }
    }
}
