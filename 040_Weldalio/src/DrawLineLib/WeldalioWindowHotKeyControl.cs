using Weldalio.UI.Controls;
using System.Windows;

namespace Weldalio.DrawLineLib
{
   public class WeldalioWindowHotKeyControl : WeldalioWindow
   {
      public WeldalioWindowHotKeyControl(bool is_need_resize_border = false, bool need_aero = false) : base (false, false)
      {
            // Applies the WeldalioWindow style instead of one keyed to this subclass.
            SetResourceReference(StyleProperty, typeof(WeldalioWindow));
      }
   }
}
