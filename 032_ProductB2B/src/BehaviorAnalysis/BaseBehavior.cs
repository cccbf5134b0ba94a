/*
 * Holds the fields every tracked behavior shares, and stamps each new instance with the server
 * time, a device id and the signed-in account. Derived types must override @event, because the
 * base accessors throw. The XmlInclude list lets an XML-serialized BaseBehavior[] carry each
 * listed subtype.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Product.B2B.BehaviorAnalysis
{
    [Serializable]
    [XmlInclude(typeof(PageViewBehavior))]
    [XmlInclude(typeof(EventBehavior))]
    [XmlInclude(typeof(AppCloseBehavior))]
    [XmlInclude(typeof(AppStartBehavior))]
    [XmlInclude(typeof(UserProfile))]
    public abstract class BaseBehavior
    {
        /// <summary>
        /// Read once per process and reused as both distinct_id and device for every behavior.
        /// </summary>
        private static string macAddress { get; set; } = Utility.Instance.GetMacAddress("-");
        private BratenorModel originalData;

        [JsonPropertyName("distinct_id")]
        public string distinct_id { get; set; }
        [JsonPropertyName("device")]
        public string device { get; set; }
        [JsonPropertyName("time")]
        public long time { get; set; }

        [JsonIgnore]
        public DateTime StartTime => new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc).AddMilliseconds(time);

        [JsonPropertyName("event")]
        public virtual string @event { get => throw new NotImplementedException($"每个事件的名字都是不一样的, 必须继承重写"); set => throw new NotImplementedException($"每个事件的名字都是不一样的, 必须继承重写"); }
        [JsonPropertyName("phone")]
        public string phone { get; set; }
        [JsonPropertyName("account")]
        public string account { get; set; }
        /// <summary>
        /// Runs the parameterless constructor first so time and identity are set, then builds
        /// CommonProperty from the source data.
        /// </summary>
        protected BaseBehavior(BratenorModel originalData) : this()
        {
            this.originalData = originalData;
            this.CommonProperty = new BehaviorCommonProperty(originalData);

        }
        [JsonPropertyName("properties")]
        public virtual BehaviorCommonProperty CommonProperty { get; set; } = new BehaviorCommonProperty();

        protected BaseBehavior()
        {
            var now = NewProtocol.DataCenter.ServerTimeV2;
            var time1970 = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            time = (long)(now - time1970).TotalMilliseconds;
            distinct_id = macAddress;
            device = distinct_id;
            account = CurrentToken.IsGuest ? "" : CurrentToken.UserId;
        }
    }
}
