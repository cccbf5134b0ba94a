using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioFuncPrimaryButton : WeldalioCustomButton
    {
        public WeldalioFuncPrimaryButton()
        {
            this.StyleKey = "Weldalio.FuncPrimaryButtonStyle";
        }
    }
    
    public class WeldalioFuncSecodaryBoardButton : WeldalioCustomButton
    {
        public WeldalioFuncSecodaryBoardButton()
        {
            this.StyleKey = "Weldalio.FuncSecodaryBoardButtonStyle";
        }
    }
    
    /// <summary>
    /// Reuses the style key of WeldalioFuncSecodaryBoardButton but defaults to Small size, which
    /// that button does not. The shared style's target type must accept a ToggleButton.
    /// </summary>
    public class WeldalioFuncSecodaryBoardToggleButton : WeldalioCustomToggleButton
    {
        public WeldalioFuncSecodaryBoardToggleButton()
        {
            this.StyleKey = "Weldalio.FuncSecodaryBoardButtonStyle";
            Size = WidgetSize.Small;
        }
    }
    
    public class WeldalioFuncTextButton : WeldalioCustomButton
    {
        public WeldalioFuncTextButton()
        {
            this.StyleKey = "Weldalio.FuncTextButtonStyle";
        }
    }
}
