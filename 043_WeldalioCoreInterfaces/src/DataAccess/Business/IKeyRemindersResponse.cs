/*
 * Two JSON response models for key reminders, both bound by System.Text.Json to i18nMsg and data
 * and sharing the same shape.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// 重要提醒详情
    /// </summary>
    public class IQueryKeyRemindersDetailResponse
    {
        /// <summary>
        /// I18N文本
        /// </summary>
        [JsonPropertyName("i18nMsg")]
        public string I18nMsg { get; set; }

        /// <summary>
        /// data
        /// </summary>
        [JsonPropertyName("data")]
        public DataItem[] Data { get; set; }
    }

    /// <summary>
    /// Same fields and JSON names as the detail response, so one payload fits either type.
    /// </summary>
    public class IQueryKeyRemindersIndexResponse
    {
        /// <summary>
        /// I18N文本
        /// </summary>
        [JsonPropertyName("i18nMsg")]
        public string I18nMsg { get; set; }

        /// <summary>
        /// data
        /// </summary>
        [JsonPropertyName("data")]
        public DataItem[] Data { get; set; }
    }
}
