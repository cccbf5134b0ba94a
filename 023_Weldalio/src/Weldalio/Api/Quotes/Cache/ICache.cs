using System;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Cache
{
    /// <summary>
    /// Cache abstraction with plain values and hash tables; a null expireTime means the
    /// implementation applies its own expiry policy.
    /// </summary>
    public interface ICache
    {
        #region 字符串操作

        /// <summary>
        /// 设置字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="expireTime"></param>
        /// <returns></returns>
        bool SetCache<T>(string key, T value, DateTime? expireTime = null);
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        T GetCache<T>(string key);
        /// <summary>
        /// 移除字符串
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool RemoveCache(string key);
        #endregion

        #region 哈希表操作
        /// <summary>
        /// 设置单个hash值，添加已存在key下面的field值，添加后重置expireTime时间
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        bool SetHashFieldCache<Tkey, T>(string key, Tkey fieldKey, T fieldValue, DateTime? expireTime = null);

        /// <summary>
        /// 设置hash值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="filedList"></param>
        /// <param name="expireTime"></param>
        /// <returns></returns>
        bool SetHashFieldsCache<Tkey, T>(string key, Dictionary<Tkey, T> fieldList, DateTime? expireTime = null);

        /// <summary>
        /// 获取hash某个field的值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        T GetHashFieldCache<Tkey, T>(string key, Tkey fieldKey);
        /// <summary>
        /// 获取hash值列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        Dictionary<Tkey, T> GetHashFieldListCache<Tkey, T>(string key, List<Tkey> filedKeyList);
        /// <summary>
        /// 获取hash值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        Dictionary<Tkey, T> GetHashCache<Tkey, T>(string key);
        /// <summary>
        /// 获取hash值列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        List<T> GetHashToListCache<Tkey, T>(string key);

        /// <summary>
        /// 移除Hash值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        bool RemoveHashFieldCache<Tkey, T>(string key, Tkey fieldKey);
        /// <summary>
        /// 移除hash值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fieldKeyList"></param>
        /// <returns></returns>
        Dictionary<Tkey, bool> RemoveHashFieldCache<Tkey, T>(string key, List<Tkey> fieldKeyList);
        #endregion
    }
}
