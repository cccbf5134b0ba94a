using System.Text;

namespace CSharpGMS.Business.Defines;

/// <summary>
/// 编码模式
/// </summary>
internal static class EncodingMode
{
    /// <summary>
    /// GBK编码
    /// </summary>
    internal static Encoding Gbk2312 { get; set; } = Encoding.GetEncoding("gb2312");
}
