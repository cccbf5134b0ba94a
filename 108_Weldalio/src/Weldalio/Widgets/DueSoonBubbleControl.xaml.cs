/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public partial class DueSoonBubbleControl : UserControl
    {
        public DueSoonBubbleControl()
        {
            InitializeComponent();
        }
    }
}
