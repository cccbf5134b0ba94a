/*
 * CompressFlow marks a byte range as an array, a start offset and a length, and CompressParam
 * bundles that range with the action and compression type in get-only properties set by the
 * constructor.
 */
namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// 压缩参数的信息
    /// </summary>
    public class CompressFlow
    {
        /// <summary>
        /// 源字节组信息
        /// </summary>
        public byte[] SourceBytes { get; set; }

        /// <summary>
        /// 开始偏移索引
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 要处理的字节长度
        /// </summary>
        public int Count { get; set; }
    }


    /// <summary>
    /// 压缩参数的信息
    /// </summary>
    public class CompressParam
    {
        /// <summary>
        /// No argument is checked, and flow is held by reference, so later edits to that object
        /// show through Flow.
        /// </summary>
        public CompressParam(CompressAction action, CompressType compressType,CompressFlow flow)
        {
            Action = action;
            CompressType = compressType;
            Flow = flow;
        }

        public CompressAction Action { get; }

        public CompressType CompressType { get; }

        public CompressFlow Flow { get; }
    }
}
