/*
 * Holds a push registration record whose five properties serialize with System.Text.Json under the
 * lowercase names in the attributes.
 */
using Weldalio.Sdk;
using Weldalio.Core.Protocols;
using System.Net.Sockets;
using System.Text.Json.Serialization;
namespace Product.B2B {
        internal class PushRegisterObject
        {
			[JsonPropertyName("uid")]
			public string Uid { get; set; }

			[JsonPropertyName("status")]
			public PushRegisterStatus Status { get; set; }

            [JsonPropertyName("stationType")]
            public string StationType { get; set; }

            [JsonPropertyName("appCode")]
            public string AppCode { get; set; }

            [JsonPropertyName("deviceToken")]
            public string DeviceToken { get; set; }

            /// <summary>
            /// Builds a new instance with the same five values; strings, and Status if it is a
            /// reference type, are shared rather than cloned.
            /// </summary>
            internal PushRegisterObject Copy()
            {
                return new PushRegisterObject()
                {
                    Uid = this.Uid,
                    Status = this.Status,
                    StationType = this.StationType,
                    AppCode = this.AppCode,
                    DeviceToken = this.DeviceToken,
                };
            }
        }

};
