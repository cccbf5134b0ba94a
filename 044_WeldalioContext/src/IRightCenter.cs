using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    /// <summary>
    /// 获得数据的许可权等级
    /// </summary>
    public interface IRightCenter : IWeldalioInterface
    {
        /// <summary>
        /// 判断是否使用了2级行情
        /// </summary>
        bool IsLevel2 { get; }

        /// <summary>
        /// 调用服务器的下行数据，获取2级行情的到期时间
        /// </summary>
        Task<IRightDate> GetLevel2RightExpirationDate();

        /// <summary>
        /// 定时轮询获取Level2权限
        /// 
        ///     interval值必须小于2分钟
        /// </summary>
        object SubscribeLevel2Right(TimeSpan interval, Action<IRightDate> callback);

        /// <summary>
        /// 取消订阅 Level2 授权
        /// </summary>
        /// <param name="id">SubscribeLevel2Right 的返回值</param>
        void UnSubscribeLevel2Right(object id);

        /// <summary>
        /// 获取产品IDs
        /// </summary>
        IEnumerable<string> ProductRightIds { get; }

        /// <summary>
        /// 判断是否使用了对应产品
        /// </summary>
        /// <param name="productId">产品ID</param>
        bool HasProductRight(string productId);

        /// <summary>
        /// 调用服务器的下行数据，获取产品的到期时间权限
        /// </summary>
        Task<IReadOnlyDictionary<string, IProductRight>> GetAllProductRight();

        /// <summary>
        /// 当产品权限更新的时候
        /// </summary>
        event Action<IReadOnlyDictionary<string, IProductRight>> ProductRightUpdated;
    }
}
