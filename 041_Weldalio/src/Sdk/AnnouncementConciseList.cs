using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Sdk;

/// <summary>
/// 公告列表的实体，公告列表的请求返回这个对象
/// </summary>
public class AnnouncementConciseList
{
    /// <summary>
    /// 公告列表存放在此处
    /// </summary>
    [JsonPropertyName("content")]
    public List<AnnouncementContentItem>? ContentItems { get; set; }

    /// <summary>
    /// 公告总数
    /// </summary>
    [JsonPropertyName("total")]
    public int Total { get; set; }
}
