using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// 通知接口
    /// </summary>
    public interface IInfoNews
    {
        /// <summary>
        /// 初始化
        /// </summary>
        bool Init();

        /// <summary>
        /// 类型
        /// </summary>
        int NotificationType { get; }
    }

    
}
