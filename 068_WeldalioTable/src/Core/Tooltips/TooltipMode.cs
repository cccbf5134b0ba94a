namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// When cells show a tooltip: never, on their own (Auto, by default only for cut text) or
    /// through a content provider.
    /// </summary>
    public enum TooltipMode
    {
        Disabled,
        Auto,
        Custom,
    }

    /// <summary>
    /// What a tooltip is kept inside of.
    /// </summary>
    public enum TooltipBoundsCheckMode
    {
        None,
        Window,
        Screen,
    }
}
