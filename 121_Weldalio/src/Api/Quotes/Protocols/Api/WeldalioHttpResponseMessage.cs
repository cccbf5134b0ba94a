using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// HTTP响应消息类，封装从服务器接收的HTTP响应数据
    /// 实现IResponse接口，提供统一的响应处理方式
    /// 用于存储和处理来自Hevo API的HTTP响应
    /// </summary>
    public class WeldalioHttpResponseMessage : IResponse
    {
        /// <summary>
        /// 获取或设置响应的原始字符串内容
        /// 通常是JSON或XML格式的响应数据
        /// </summary>
        public string ResponseString { get; set; }

        /// <summary>
        /// 获取或设置实例ID
        /// 用于标识响应在服务器上的实例标识符
        /// </summary>
        public int InstanceID { get; set; }

        /// <summary>
        /// 获取一个值，指示响应是否有错误
        /// 当响应字符串为空或null时，返回true表示响应错误
        /// </summary>
        public bool IsBad => string.IsNullOrEmpty(ResponseString);
    }
}   
