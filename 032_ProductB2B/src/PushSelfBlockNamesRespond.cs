/*
 * Response carrying a success flag, a message and a BlockList, with non-null defaults for the
 * message and the list.
 */
namespace Product.B2B
{
    using System.Text.Json;
    using System.Xml.Serialization;
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;

    /// <summary>
    /// BlockList全版本序列化方案
    /// </summary>
    public sealed class PushSelfBlockNamesRespond
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; } = string.Empty;

        public BlockList BlockList { get; set; } = new BlockList();

    }
}
