using System.Collections.Generic;
using Newtonsoft.Json;

namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// The table a scheme is made for: the table's name and its category.
    /// </summary>
    public class SchemeIdentity
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        public bool Is(string name, string category)
        {
            return Name == name && Category == category;
        }
    }

    /// <summary>
    /// A table's category of saved schemes: its views ("view": the scheme categories saved for the
    /// table) or its pages ("layout": the ids of the schemes its pages show).
    /// </summary>
    public class SchemeCategory
    {
        public const string ViewType = "view";
        public const string LayoutType = "layout";

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("identity")]
        public SchemeIdentity Identity { get; set; }

        [JsonProperty("items")]
        public List<string> Items { get; set; } = new List<string>();
    }
}
