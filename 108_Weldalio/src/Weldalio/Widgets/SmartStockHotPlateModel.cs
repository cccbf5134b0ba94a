/*
 * Deserializes the hot plate response (status fields plus a "plate_list") and can translate each
 * plate's Name to the current language.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockHotPlateModel : IUpdateLanguage
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public HotPlateData Data { get; set; }

        [JsonPropertyName("success")]
        public string Success { get; set; }

        public void UpdateLanguageText()
        {
            // Comparing i with a null Count yields false, so the loop runs zero times when Data or
            // PlateDatas is null.
            for(int i = 0; i < Data?.PlateDatas?.Count; i++)
            {
                Data.PlateDatas[i].Name = Languages.GetCurrentLanguageText(Data.PlateDatas[i].Name);
            }
        }
    }
    public class HotPlateData
    {
        [JsonPropertyName("plate_list")]
        public List<SinglePlateData> PlateDatas { get; set; }
    }
}
