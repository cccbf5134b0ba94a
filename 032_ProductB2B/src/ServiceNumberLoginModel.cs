/*
 * Response shapes for the phone-change, login and SMS calls, plus the login info kept on disk with
 * its service number stored as Base64 text.
 */
using Weldalio.UI.Controls;
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Product.B2B
{
    public class ChangeToNewPhoneRespond
    {
        public bool flag { get; set; }
        public string message { get; set; }
        public ChangPhoneRespondData data { get; set; }
        public override string ToString()
        {
            return $"flag:{flag},message:{message},data:{data}";
        }
    }
    public class ChangPhoneRespondData
    {
        public string mob { get; set; }
        public string serviceNo { get; set; }
        public bool hasTDC { get; set; }
        public override string ToString()
        {
            return $"mob:{mob},serviceNo:{serviceNo},hasTDC:{hasTDC}";
        }
    }
    public class LoginServiceNumberRespond
    {
        [JsonPropertyName("flag")]
        public bool flag { get; set; }
        [JsonPropertyName("message")]
        public string message { get; set; }
        /// <summary>
        /// ServiceNumberCenter.LogIn stores and caches this same type.
        /// </summary>
        [JsonPropertyName("data")]
        public ServiceNumberLoginInfo data { get; set; }
    }
    [Serializable]
    [XmlRoot("ServiceNumberLoginInfo")]
    public class ServiceNumberLoginInfo
    {
        public string LoginTime { get; set; }
        public string Mob { get; set; }
        /// <summary>
        /// The XML element named ServiceNo holds the Base64 form. XmlSerializer ignores the plain
        /// ServiceNo below, so AfterDeserializeInitialize must rebuild it after loading.
        /// </summary>
        [XmlElement("ServiceNo")]
        public string EncryServiceNo { get; set; }
        [XmlIgnore]
        public string ServiceNo { get; set; }
        public string ExpireTime { get; set; }
        /// <summary>
        /// Must run before each serialization, or the file keeps a stale or empty encoded value;
        /// the bytes encoded are the UTF-8 form of ServiceNo.
        /// </summary>
        public void BeforSerializePrepare()
        {
            this.EncryServiceNo = Weldalio.Core.Interfaces.AppAbilityControler.Base64.Encode(Weldalio.Core.Interfaces.Base64Type.CommonDotNet, System.Text.Encoding.UTF8.GetBytes(this.ServiceNo));
        }
        public void AfterDeserializeInitialize()
        {
            var dcodeBuffer = Weldalio.Core.Interfaces.AppAbilityControler.Base64.Decode(Weldalio.Core.Interfaces.Base64Type.CommonDotNet, this.EncryServiceNo);
            // Removes trailing NUL characters left in the decoded bytes, so padded data still
            // yields a clean service number.
            var result = System.Text.Encoding.UTF8.GetString(dcodeBuffer).TrimEnd('\0');
            this.ServiceNo = result;
        }
    }
    public class SendSmsRespond
    {
        [JsonPropertyName("flag")]
        public bool flag { get; set; }
        [JsonPropertyName("message")]
        public string message { get; set; }
        [JsonPropertyName("data")]
        public SmsRespondeData data { get; set; }
    }
    public class SmsRespondeData
    { 
        public string PromptMsg { get; set; }
        public int ResendInterval { get; set; }

    }
}
