/*
 * Models what the native SDK returns. ResponseHeadExt is deserialized from the header JSON of each
 * response or server push. ResponsePack bundles that head with the UTF-8 body for the
 * DataPackReceived and PushHandler events.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using CSharpGMS.Business.Session.Enum;


namespace CSharpGMS.Business.Resposne
{
    public class ResponseHeadExt
    {
        [JsonPropertyName("cache_time")] public int CacheTime { get; set; }

        [JsonPropertyName("trace_id")] public string TraceId { get; set; }

        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonIgnore]
        public string ErrorMessage { 
            get
            {
                // A status code defined in GmeResponseError maps to its Description text, or to
                // the enum name when it has no description. A code outside the enum, say 12345,
                // comes back as the string "12345".
                if (System.Enum.IsDefined(typeof(GmeResponseError), StatusCode))
                {
                    GmeResponseError gmeErrorType = (GmeResponseError)StatusCode;
                    DescriptionAttribute[] enumAttributes =
                        (DescriptionAttribute[])gmeErrorType.GetType().GetField(gmeErrorType.ToString())
                            .GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (enumAttributes.Length == 0)
                        return gmeErrorType.ToString();
                    else
                        return enumAttributes[0].Description;
                }

                return StatusCode.ToString();
            }

        }

        [JsonPropertyName("server_cost")] public int ServerCost { get; set; }

        [JsonPropertyName("service_type")] public int ServiceType { get; set; }

        [JsonPropertyName("format_type")] public string FormatType { get; set; }

        [JsonPropertyName("pack_type")] public int PackType { get; set; }

        [JsonPropertyName("response_flag")] public int ResponseFlag { get; set; }
        
    }

    public class ResponsePack
    {
        /// <summary>
        /// Set when the native result is non-zero; Head and Body then stay null.
        /// </summary>
        public bool IsBad { get; set; }
        public ResponseHeadExt Head { get; set; }
        public string Body { get; set; }
        public bool IsPushPack { get; set; }
        /// <summary>
        /// Echoes the context pointer given to SendRequest so the caller can match a reply to its
        /// request. It stays zero for pushes.
        /// </summary>
        public IntPtr ContextId { get; set; }
    }
}
