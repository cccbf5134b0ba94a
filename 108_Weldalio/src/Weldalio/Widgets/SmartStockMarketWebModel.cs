/*
 * Market response envelope whose UpdateLanguageText translates each entry's Name; the lifted
 * comparison with a null Count skips the loop when Data or List is null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockMarketWebModel: SmartStockWebBaseModel, IUpdateLanguage
    {
        [JsonPropertyName("data")]
        public SmartStockMarketWebData Data { get; set; }
        public void UpdateLanguageText()
        {
            for(int i = 0;i<Data?.List?.Count;i++)
            {
                Data.List[i].Name = Languages.GetCurrentLanguageText(Data.List[i].Name);
            }
        }
    }
}
