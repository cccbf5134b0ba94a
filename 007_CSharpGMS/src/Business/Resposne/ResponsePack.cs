using System;

namespace CSharpGMS.Business.Resposne;

/// <summary>
/// A pack with IsBad set carries no other data.
/// </summary>
public class ResponsePack
{
    /// <summary>
    /// 是否错误
    /// </summary>
    public bool IsBad { get; set; }
    /// <summary>
    /// 头信息
    /// </summary>
    public ResponseHeadExt Head { get; set; }

    /// <summary>
    /// 返回的信息
    /// </summary>
    public string Body { get; set; }

    /// <summary>
    /// 是否为推送信息
    /// </summary>
    public bool IsPushPack { get; set; }

    /// <summary>
    /// 唯一标识
    /// </summary>
    public IntPtr ContextId { get; set; }

}
