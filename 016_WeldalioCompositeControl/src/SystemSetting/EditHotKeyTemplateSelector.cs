/*
 * Picks the hot-key editor template: a text box for null data or a HotKeyModel whose IsTextBox is
 * true, and a combo box otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.SystemSetting
{
    public class EditHotKeyTemplateSelector : DataTemplateSelector
    {

        public DataTemplate TextBoxTempalte { get; set; }
        public DataTemplate ComboBoxTempalte { get; set; }

        public override DataTemplate SelectTemplate(object propertyValue, DependencyObject container)
        {
            // Templates are found by key through FindResource on the container, which searches up
            // its resource tree; the TextBoxTempalte and ComboBoxTempalte properties are not read.
            FrameworkElement element = container as FrameworkElement;
            if (propertyValue == null)
                return (DataTemplate)element.FindResource("textBoxTemplate");
            if (!(propertyValue as HotKeyModel).IsTextBox)
                return (DataTemplate)element.FindResource("comboBoxTemplate");
            return (DataTemplate)element.FindResource("textBoxTemplate");
        }
    }
}
