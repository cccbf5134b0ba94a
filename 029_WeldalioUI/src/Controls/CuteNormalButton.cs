/*
 * Declares empty subclasses of ToggleButton, RepeatButton, Button, Label, Border, StackPanel and
 * ListView. Each adds only a constructor that does nothing. As separate types, each can be given
 * its own implicit style keyed on the type without affecting the base controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public class CuteToggleButton : ToggleButton
    {
        public CuteToggleButton()
        {

        }
      

    }
    public class KeyBoardToggleButton : ToggleButton
    {
        public KeyBoardToggleButton()
        {

        }


    }

    public class FlightTransparentButton : RepeatButton
    {
        public FlightTransparentButton()
        {

        }

    
    }
    public class LoginLabel : Label
    {
        public LoginLabel()
        {

        }

    
    }
    public class LoginBorder : Border
    {
        public LoginBorder()
        {

        }
    
    }
    public class LoginStackpanel : StackPanel
    {
        public LoginStackpanel()
        {

        }

   
    }
    public class CuteListview : ListView
    {
        public CuteListview()
        {

        }

       
    }
    public class SimpleButton : Button
    {
        public SimpleButton()
        {

        }

      
    }
}
