using System.Windows;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// A round badge with a word in it (the index page's 宜/忌 marks, CircleText): its size, text,
    /// and the brush and font keys it is drawn with.
    /// </summary>
    public interface ICircleText
    {
        Size CSize { get; set; }

        string Text { get; set; }

        string TextForeground { get; set; }

        string CircleBackGround { get; set; }

        string TextSize { get; set; }
    }
}
