using System;
using System.Text.Json.Serialization;
using Weldalio.Sdk.B2B;

namespace Weldalio.Sdk;

/// <summary>
/// 公告，消息中心的实体
/// </summary>
public class AnnouncementContentItem
{
    /// <summary>
    /// 公告Id
    /// </summary>
    [JsonPropertyName("id")]
    public int ID { get; set; }

    /// <summary>
    /// 公告标题
    /// </summary>
    [JsonPropertyName("title")]
    public string? Title { get; set; }

    /// <summary>
    /// 公告代码
    /// </summary>
    [JsonPropertyName("code")]
    public string? Code { get; set; }

    /// <summary>
    /// 公告概述
    /// </summary>
    [JsonPropertyName("remark")]
    public string? Remark { get; set; }

    /// <summary>
    /// 公告详细正文，HTML格式的字符串，适合于端内的webview等控件显示，此字段可能为空
    /// </summary>
    [JsonPropertyName("content")]
    public string? Content { get; set; }

    /// <summary>
    /// 公告应用产品代码
    /// </summary>
    [JsonPropertyName("appType")]
    public int AppType { get; set; }

    /// <summary>
    /// 公告生效开始日期
    /// </summary>
    [JsonPropertyName("effectiveStartTime")]
    public string? EffectiveStartTime { get; set; }

    /// <summary>
    /// 公告生效截止日期
    /// </summary>
    [JsonPropertyName("effectiveEndTime")]
    public string? EffectiveEndTime { get; set; }

    /// <summary>
    /// 公告弹窗级别，若为一般公告，则不弹窗
    /// </summary>
    [JsonPropertyName("popupType")]
    public AnnouncementPopupType PopupType { get; set; }

    /// <summary>
    /// 公告应用版本下限（含）
    /// </summary>
    [JsonPropertyName("appStartVersion")]
    public string? AppStartVersion { get; set; }

    /// <summary>
    /// 公告应用版本上限（含）
    /// </summary>
    [JsonPropertyName("appEndVersion")]
    public string? AppEndVersion { get; set; }

    /// <summary>
    /// 按钮组显示文本，格式为{"主按钮显示文本":"跟随按钮跳转规则"}
    /// </summary>
    [JsonPropertyName("buttonText")]
    public string? ButtonText { get; set; }

    /// <summary>
    /// 按钮跳转规则，跳转规则类型为枚举
    /// </summary>
    [JsonPropertyName("buttonLink")]
    public AnnouncementButtonLink ButtonLink { get; set; }

    /// <summary>
    /// ios公告链接地址
    /// </summary>
    [JsonPropertyName("iosLink")]
    public string? IosLink { get; set; }

    /// <summary>
    /// 安卓公告链接地址
    /// </summary>
    [JsonPropertyName("androidLink")]
    public string? AndroidLink { get; set; }

    /// <summary>
    /// 电脑端公告链接地址
    /// </summary>
    [JsonPropertyName("pcLink")]
    public string? PcLink { get; set; }

    /// <summary>
    /// 公告状态 1=未发布 2=预热 3=已发布 4=已过期
    /// </summary>
    [JsonPropertyName("status")]
    public int Status { get; set; }

    /// <summary>
    /// 公告的发布时间（如果当前日期在生效开始日期和生效结束日期的区间，公告状态会自动变化为已发布）
    /// </summary>
    [JsonPropertyName("releaseTime")]
    public string? ReleaseTime { get; set; }

    /// <summary>
    /// 标识是否已读
    /// </summary>
    public bool IsRead { get; set; }

    /// <summary>
    /// 删除标识
    /// </summary>
    [JsonPropertyName("delFlag")]
    public int DelFlag { get; set; }

    /// <summary>
    /// 发布时间
    /// </summary>
    public DateTime ReleaseDateTime => string.IsNullOrEmpty(ReleaseTime) ? DateTime.MinValue : System.DateTime.Parse(ReleaseTime);
}
