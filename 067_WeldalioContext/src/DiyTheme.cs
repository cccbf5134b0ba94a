/*
 * Defines the JSON shape of a user-defined theme: a base colour, a style, the theme it targets and
 * a name-to-colour map. Snake_case property names are set through System.Text.Json attributes.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Context
{
    public enum ThemeStyles
    {
        None = 0,
        Dark,
        /// <summary>
        /// Light and White share the value 2, so the two cannot be told apart once stored or
        /// compared.
        /// </summary>
        Light,
        /// <summary>The palette calculation's name for the light style (its lightest shades fixed, 041 WeldalioResources).</summary>
        White = Light,
    }

    public class DiyTheme
    {
        [JsonPropertyName("base_color")]
        public string BaseColor { get; set; }

        [JsonPropertyName("theme_style")]
        public ThemeStyles ThemeStyle { get; set; }

        [JsonPropertyName("target_theme")]
        public ThemeItem TargetTheme { get; set; }

        [JsonPropertyName("color_data")]
        public Dictionary<string, string> ColorData { get; set; }
    }

    public class ThemeItem
    {
        [JsonPropertyName("unique_name")]
        public string UniqueName { get; set; }

        [JsonPropertyName("display_name")]
        public string DisplayName { get; set; }

        [JsonPropertyName("is_system")]
        public bool IsSystem { get; set; }
    }
}
