namespace Weldalio.Sdk
{
    /// <summary>
    /// Window template variants, applied as a single choice.
    /// </summary>
    public enum TemplateStyle
    {
        Default = 0,
        NoneTitle = 1,
        EnalbeBlurry = 2,
        NoTitle = NoneTitle,
        Blurry = EnalbeBlurry,
        // 108's header tags' chart pop-ups: the plain template, as the grid cells' same pop-up sets.
        Display = Default,
        // 108's new header tags' chart pop-ups: the plain template, which has the title.
        WithTitle = Default,
    }
}
