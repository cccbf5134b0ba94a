/*
 * Holds two process-wide announcement URLs, each write-once: a setter stores its value only while
 * the field is still null or empty, so the first non-empty assignment wins and later ones are
 * ignored.
 */
namespace Weldalio.Sdk;

/// <summary>
/// 公告获取到的Url
/// </summary>
public static class AnnouncementUrls
{
    private static string? _requestUrl;
    /// <summary>
    /// 公告请求的Url
    /// </summary>
    public static string RequestUrl 
    { 
        get => _requestUrl; 
        set
        {
            if (string.IsNullOrEmpty(_requestUrl))
            {
                _requestUrl = value;
            }
        }
    }
    private static string? _linkUrl;
    /// <summary>
    /// 跳到公告明细展示的Url
    /// </summary>
    public static string LinkUrl
    {
        get => _linkUrl;

        set
        {
            if (string.IsNullOrEmpty(_linkUrl))
            {
                _linkUrl = value;
            }
        }
    }
}
