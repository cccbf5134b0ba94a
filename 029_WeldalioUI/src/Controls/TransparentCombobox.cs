/*
 * A ComboBox subclass with an empty constructor, adding no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class TransparentCombobox : ComboBox
    {
        public TransparentCombobox()
        {

        }
    }
}
