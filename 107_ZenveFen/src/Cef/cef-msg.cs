#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Cef {

  #region Enums
  /// <summary>
  /// 推送类型
  /// </summary>
  public enum PushMessageDataType {
    /// <summary>
    /// Zero marks an unset or invalid type, so a valid push never uses it.
    /// </summary>
    [pbr::OriginalName("Bad")] Bad = 0,
    /// <summary>
    /// 去前端推送，是被需求的
    /// </summary>
    [pbr::OriginalName("Push")] Push = 1,
    /// <summary>
    /// 去装机服务，属于invoke
    /// </summary>
    [pbr::OriginalName("Host")] Host = 2,
    /// <summary>
    /// 去交易服务，属于invoke
    /// </summary>
    [pbr::OriginalName("Request")] Request = 3,
  }

  /// <summary>
  /// 推送的package类型，不要和RequestType弄混淆
  /// </summary>
  public enum HostNotificationType {
    /// <summary>
    /// Keep these numbers in step with ZenveFen.NET.SDK.HostNoticationType.
    /// </summary>
    [pbr::OriginalName("SecurityChanged")] SecurityChanged = 0,
    /// <summary>
    /// 自选股管理
    /// </summary>
    [pbr::OriginalName("SelfStocksChanged")] SelfStocksChanged = 1,
    [pbr::OriginalName("OnClosing")] OnClosing = 2,
  }

  #endregion

}

#endregion Designer generated code
