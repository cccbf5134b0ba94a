/*
 * Response envelope for the condition tree, adding its "data" payload to the shared status fields.
 */
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockConditionModel : SmartStockWebBaseModel,IUpdateLanguage
    {
        [JsonPropertyName("data")]
        public SmartStockConditionData Data { get; set; }

        /// <summary>
        /// Walks three levels, tree to child to grandchild, replacing Label (and Unit for children)
        /// with the current language text; it returns early when Data or its Tree is null, and
        /// skips grandchildren where a child's Children is null.
        /// </summary>
        public void UpdateLanguageText()
        {
            if (Data?.Tree == null)
            {
                return;
            }
            foreach(var tree in Data?.Tree)
            {
                tree.Label = Languages.GetCurrentLanguageText(tree.Label);
                foreach(var child in tree.Children)
                {
                    child.Label = Languages.GetCurrentLanguageText(child.Label);
                    child.Unit = Languages.GetCurrentLanguageText(child.Unit);
                    
                    if (child.Children != null)
                    {
                        foreach (var grand in child.Children)
                        {
                            grand.Label = Languages.GetCurrentLanguageText(grand.Label);
                        }                        
                    }
                }
            }
        }
    }
}
