namespace Weldalio.Sdk
{
    /// <summary>
    /// 事件参数
    /// </summary>
    public struct ReplyEventArgs
    {
        /// <summary>
        /// Raw reply payload, handed over as bytes.
        /// </summary>
        public byte[] data;
    }
}
