namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 二进制协议：主机与客户端约定格式
    /// </summary>
    public interface IBinaryPack
    {
        /// <summary>
        /// 实例ID
        /// </summary>
        int InstanceID { get; set; }     
    }

    /// <summary>
    /// 通达信/同花顺/大智慧 二进制包：主机与客户端约定格式
    /// </summary>
    public interface IGarvitiaBinaryPack : IBinaryPack
    {
        /// <summary>
        /// 重新调整包体大小
        /// </summary>
        /// <param name="newBodySize"></param>
        void ResizeBody(int newBodySize);

        /// <summary>
        /// The head comes before the body, so BodyStartIndex and BodyLength point into FullBytes.
        /// </summary>
        int HeadLength { get; }

        int BodyStartIndex { get; }

        /// <summary>
        /// BodyLength is the body part of FullBytes, and ResizeBody is the way to change it.
        /// </summary>
        int BodyLength { get; }

        /// <summary>
        /// 完整的包
        /// </summary>
        byte[] FullBytes { get; }
        
    }

    
}
