/*
 * User control holding an arrow icon constant and a private write-only ValueDiff property; its
 * constructor and setter bodies are empty.
 */
namespace Weldalio.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class RiseFallArrow : UserControl
    {
        private WeldalioIconConst ArrowIcon = new WeldalioIconConst("");

        public RiseFallArrow()
        {
        }

        private ValueDiff diff
        {
            set
            {
            }
        }
    }
}
