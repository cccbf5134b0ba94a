namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The keys of the language and font settings (LanguageManager): each its own name.
    /// </summary>
    public static class LanguageConfigKeys
    {
        /// <summary>The language id that Theme.ApplyTo hands to Languages.SetLanguage.</summary>
        public const string LanguageId = "LanguageId";

        /// <summary>The base font size, a number as text.</summary>
        public const string BaseFontSize = "BaseFontSize";

        /// <summary>The font weight's text: FontWeights.Bold's "Bold", else normal.</summary>
        public const string FontWeight = "FontWeight";
    }
}
