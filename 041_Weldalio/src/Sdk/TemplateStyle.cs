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
    }
}
