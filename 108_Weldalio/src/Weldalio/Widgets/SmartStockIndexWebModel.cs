/*
 * Index response envelope. UpdateLanguageText returns early when Data or its List is null,
 * otherwise replaces each entry's Index with the current language text, which notifies through the
 * Index setter.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockIndexWebModel : SmartStockWebBaseModel, IUpdateLanguage
    {
        [JsonPropertyName("data")]
        public SmartStockIndexWebData Data { get; set; }

        public void UpdateLanguageText()
        {
            if (Data?.List == null)
            {
                return;
            }
            foreach (var item in Data?.List)
            {
                item.Index = Languages.GetCurrentLanguageText(item.Index);
            }
        }
    }
}
