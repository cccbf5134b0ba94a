/*
 * Shape of the product power change payload after ProductPowerChangedNotificationStrategy unwraps
 * its protocol string. ProductPowerChangedData holds intraEndUse, which holds a command with
 * optional push and end times, and each command has a type and a business content.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class BussinessContent
    {
        /// <summary>
        /// The numeric fields here are nullable, so absent or null values stay null instead of
        /// becoming 0.
        /// </summary>
        [JsonPropertyName("user_id")]
        public long? UserId { get; set; }


        [JsonPropertyName("sid")]
        public long? Sid { get; set; }


        [JsonPropertyName("month")]
        public long? Month { get; set; }


        [JsonPropertyName("day")]
        public long? Day { get; set; }


        [JsonPropertyName("order_id")]
        public string OrderId { get; set; }


        [JsonPropertyName("offer_type")]
        public string OfferType { get; set; }


        [JsonPropertyName("activity_id")]
        public string ActivityId { get; set; }


        [JsonPropertyName("power_token")]
        public string PowerToken { get; set; }


        [JsonPropertyName("req_type")]
        public string ReqType { get; set; }
    }


    public class CommandData
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// The JSON name is camelCase businessContent, unlike the snake_case names inside
        /// BussinessContent.
        /// </summary>
        [JsonPropertyName("businessContent")]
        public BussinessContent BussinessContent { get; set; }
    }


    public class intraEndUseData
    {
        [JsonPropertyName("command")]
        public CommandData Command { get; set; }


        /// <summary>
        /// Nullable like the business content numbers; absent values stay null.
        /// </summary>
        [JsonPropertyName("pushTime")]
        public long? PushTime { get; set; }


        [JsonPropertyName("endTime")]
        public long? EndTime { get; set; }
    }


    public class ProductPowerChangedData : IParseData
    {
        /// <summary>
        /// The property keeps the lower-case type-style name intraEndUse, bound to the JSON key of
        /// the same spelling.
        /// </summary>
        [JsonPropertyName("intraEndUse")]
        public intraEndUseData intraEndUse { get; set; }
    }

}
