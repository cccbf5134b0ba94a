namespace Weldalio.UI.Theming.Data
{
    /// <summary>
    /// Boxed values shared by dependency property defaults, so each default is boxed once.
    /// </summary>
    internal static class ValueBoxes
    {
        internal static readonly object TrueBox = true;

        internal static readonly object Double10Box = 10.0;

        internal static readonly object Double20Box = 20.0;
    }
}
