using Weldalio.Core.Center.Center;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weldalio.Core.Center.Center
{
    /// <summary>
    /// 数据缓存池接口
    /// </summary>
    /// <remarks>
    /// Data is stored under a key, and a separate index list is kept for filtering. An index
    /// can remain after its data expires, so Get and GetBatch can miss keys that
    /// GetAllDataIndexs still returns.
    /// </remarks>
    public interface IDataPool
    {
        /// <summary>
        /// 初始化详细见 具体实现
        /// </summary>
        void Init();

        /// <summary>
        /// 批量根据索引下载数据池数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="indexs"></param>
        /// <returns></returns>
        IEnumerable<T> GetBatch<T>(IEnumerable<DataIndex> indexs);

        /// <summary>
        /// 查询key: 即 数据索引的Key, val: 是 关联行情数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        (bool flag, T val) Get<T>(string key);

        /// <summary>
        /// 获取缓存失效时间
        /// </summary>
        /// <returns></returns>
        TimeSpan GetExpireTimeSpan();

        /// <summary>
        /// 向IDataCache中添加索引：用于 过滤 行情数据
        /// </summary>
        /// <param name="index"></param>
        string AddIndex(DataIndex index);

        /// <summary>
        /// 缓存设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <param name="absoluteExpirationRelativeToNow"></param>
        void Set<T>(string key, T val, TimeSpan? absoluteExpirationRelativeToNow = default);

        /// <summary>
        /// 获取 IDex
        /// </summary>
        /// <returns></returns>
        IEnumerable<DataIndex> GetAllDataIndexs();

    }

    /// <summary>
    /// The constants of the data pool's interface.
    /// </summary>
    public static class DataPoolConstants
    {
        public const string LogPrefix = "DataCenter";
    }
}
