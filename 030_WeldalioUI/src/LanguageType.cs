namespace Weldalio.UI
{
    /// <summary>
    /// The UI languages as a type: each member is named as its id in <see cref="LanguageIds"/>, the id that
    /// <see cref="LanguageControler.SetLanguage(string)"/> takes and the language event passes.
    /// </summary>
    public enum LanguageType
    {
        zh_cn,
        zh_tw,
        en_us,
    }
}
