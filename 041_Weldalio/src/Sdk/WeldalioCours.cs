using System.Windows.Input;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The cursors the terminal's clickable labels and panels show; Hand is the system hand.
    /// </summary>
    public static class WeldalioCours
    {
        public static Cursor Hand => Cursors.Hand;
    }
}
