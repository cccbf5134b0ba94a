namespace Weldalio.Widgets
{
    /// <summary>
    /// A model whose display texts are rebuilt when the language changes.
    /// </summary>
    public interface IUpdateLanguage
    {
        void UpdateLanguageText();
    }
}
