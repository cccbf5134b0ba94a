/*
 * Two combo boxes that differ only in the style resource key their constructors pass to the base
 * StyleKey setter.
 */
namespace Weldalio.UI.Controls
{
    public class WeldalioTextComboBox : WeldalioBaseComboBox
    {
        public WeldalioTextComboBox()
        {
            this.StyleKey = "Weldalio.TextComboBoxStyle";
        }
    }
    
    public class WeldalioBorderComboBox : WeldalioBaseComboBox
    {
        public WeldalioBorderComboBox()
        {
            this.StyleKey = "Weldalio.BorderComboBoxStyle";
        }
    }
    
}
