using Weldalio.UI;

namespace Product.Voyager
{
    /// <summary>
    /// The product's language tables, added to the UI's language control at start, before the theme
    /// loads any outside table (a table added later overrides an earlier one). The product's own tables
    /// were not shipped with this code, so the list holds none and the UI's common tables are used
    /// (unshipped resources: Ruling 2's form, no names invented).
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
