namespace Weldalio.Core
{
    /// <summary>
    /// 获取盐 响应
    /// </summary>
    public class SaltResponse
    {
        /// <summary>
        /// 码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public SaltData Result { get; set; }
    }

    /// <summary>
    /// 盐 内容
    /// </summary>
    public class SaltData
    {
        /// <summary>
        /// 盐key
        /// </summary>
        public string Dsk { get; set; }
        /// <summary>
        /// 盐value
        /// </summary>
        public string Dsv { get; set; }
        /// <summary>
        /// 活盐
        /// </summary>
        public string Ssv { get; set; }
    }
}
