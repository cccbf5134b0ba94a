/*
 * Defines the shared base for tracked-event records that are serialized to JSON. Each record
 * carries a common-property block, an event name, a property bag, and an optional source model.
 * That source model is never serialized. It is used only to build the record's identifying text,
 * which ToString returns.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using Product.B2B.BehaviorAnalysis;
using static Product.B2B.BehaviorAnalysis.BehaviorPropertyNames;
using Weldalio.Sdk;
namespace Product.B2B.BehaviorAnalysis
{
    public abstract class BaseBehavior : GeneralBehavior
    {
        /// <summary>
        /// The JSON name comes from the common constant brought in by the using static directive.
        /// The initializer means a newly built record serializes a non-null common block.
        /// </summary>
        [JsonPropertyName(common)]
        public override BehaviorCommonProperty CommonProperty { get; set; } = new BehaviorCommonProperty();
        /// <summary>
        /// Excluded from JSON. It stays null when the parameterless constructor is used, and
        /// GetBratenorISandFields then fails.
        /// </summary>
        [JsonIgnore]
        public BratenorModel OriginalData;
        /// <summary>
        /// 代表一种埋点类型
        /// </summary>
        [JsonPropertyName("event")]
        public override string @event { get; set; }
        /// <summary>
        /// Starts as a new instance, so the properties bag is present unless someone sets it to
        /// null.
        /// </summary>
        [JsonPropertyName(properties)]
        public BehaviorProperty properties { get; set; } = new BehaviorProperty();
        public BaseBehavior(BratenorModel originalData)
        {
            this.OriginalData = originalData;
        }

        protected BaseBehavior()
        {

        }

        /// <summary>
        /// 获取在埋点日志list中是惟一的文件名后面的标识
        /// </summary>
        public static string GetBratenorISandFields(BaseBehavior behavior)
        {
            // Precondition: behavior.OriginalData must not be null. Is and Fields are appended
            // with no separator between them, so Is "5" and Fields "ab" give "--is=5ab". A null
            // value appends nothing.
            var log = new StringBuilder();
            log.Append("--is=");
            log.Append(behavior.OriginalData.Is);
            log.Append(behavior.OriginalData.Fields);
            return log.ToString();
        }

        /// <summary>
        /// Depends on OriginalData for the same reason as GetBratenorISandFields.
        /// </summary>
        public override string ToString()
        { return GetBratenorISandFields(this); }

    }


}
