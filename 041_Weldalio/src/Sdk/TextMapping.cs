namespace Weldalio.Sdk
{
    /// <summary>
    /// A tab's caption: the text shown and the key of the UI string resource the header is set
    /// from (set_header_text), so the caption follows the language.
    /// </summary>
    public class TextMapping
    {
        public string text;

        public string text_key;

        public TextMapping()
        {
        }

        public TextMapping(string text, string text_key)
        {
            this.text = text;
            this.text_key = text_key;
        }
    }
}
