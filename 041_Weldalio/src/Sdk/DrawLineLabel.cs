/*
 * Builds a horizontal label panel whose children are a text block followed by an icon. Mouse enter
 * and leave only recolour those two children. Enter points both at a hover brush key. Leave
 * restores the text brush key and the icon's static fill key.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Sdk
{
    public class DrawLineLabel : StackPanel
    {
        private WeldalioIcon icon;


        TextBlock tb = new TextBlock() { Text = "画线",Padding=new Thickness(0,0,2,0)  };
        public DrawLineLabel():base()
        {
            this.Children.Add(tb);
            // The negative top margin lifts the icon by one unit relative to the text beside it.
            icon = new WeldalioIcon("DrawingGroup.DrawLineButton") {  Margin = new Thickness(0, -1, 0, 0) };
            this.Children.Add(icon);
          


            this.Orientation = Orientation.Horizontal;
            MouseEnter += DrawLineLabel_MouseEnter;
            MouseLeave += DrawLineLabel_MouseLeave;
        }

        private void DrawLineLabel_MouseLeave(object sender, MouseEventArgs e)
        {
           tb.SetForegroundKey(BrushKeys.Text);
            icon?.SetResourceReference(WeldalioIcon.IconFillProperty, "WeldalioIcon.Static.Fill");
        }

        private void DrawLineLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            tb.SetForegroundKey(BrushKeys.WeldalioIconMouseOver);
            // On hover the icon fill shares the text's brush key, while on leave it returns to a
            // separate static fill key.
            icon?.SetResourceReference(WeldalioIcon.IconFillProperty, BrushKeys.WeldalioIconMouseOver);
        }
    }
}
