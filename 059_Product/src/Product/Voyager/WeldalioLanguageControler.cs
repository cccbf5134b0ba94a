using Weldalio.UI;

namespace Product.Voyager
{
    /// <summary>
    /// The product's language tables, added to the UI's language control at start, before the theme
    /// loads any outside table (a table added later overrides an earlier one). The list holds none of
    /// the product's own, so the UI's common tables are used.
    /// </summary>
    public class WeldalioLanguageControler
    {
        public static WeldalioLanguageControler Current { get; } = new WeldalioLanguageControler();

        private static readonly string[] LanguagePaths = new string[0];

        private WeldalioLanguageControler()
        {
        }

        public void AddLanguePath()
        {
            Theme.Languages.AddLanguePath(LanguagePaths);
        }
    }
}
