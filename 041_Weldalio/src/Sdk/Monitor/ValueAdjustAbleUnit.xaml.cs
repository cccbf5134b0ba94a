/*
 * Code-behind for an input demo control. The constructor routes the icon buttons of six text boxes
 * to one shared handler and subscribes the search box's Click event to its own handler. The shared
 * handler walks up from the clicked button to the nearest TextBox ancestor and clears that box's
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Monitor;
/// <summary>
/// ControlDisplayInput.xaml 的交互逻辑
/// </summary>
public partial class ControlDisplayInput : UserControl
{
    public ControlDisplayInput()
    {
        InitializeComponent();
        // All six boxes share this handler because it finds its target box from the sender, so no
        // per-box handler is needed.
        this.WeldalioFuncButtonTextBox.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.WeldalioFuncButtonTextBox1.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.WeldalioFuncButtonTextBox2.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.WeldalioFuncButtonTextBox3.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.weldalioStatisticsTextBox2.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.weldalioStatisticsTextBox3.LoadIconButtonOnClick(new RoutedEventHandler(this.WeldalioTextBoxButtonOnClick));
        this.weldalioSearchTextBox.Click += WeldalioSearchTextBoxOnClick;
    }
    private void WeldalioSearchTextBoxOnClick(object sender, RoutedEventArgs e)
    {
        string searchText = (sender as TextBox).Text;
    }
    public void WeldalioTextBoxButtonOnClick(object sender, RoutedEventArgs e)
    {
        // This is a hard cast, so a sender that is not a Button throws an InvalidCastException
        // before the search runs.
        var parentFromType = Helpers.GetNearestParentWithType<TextBox>((Button)sender);
        // When the button has no TextBox ancestor, the handler does nothing.
        if (parentFromType!=null)
        {
            parentFromType.Text = string.Empty;
            var text = fieldTextBox.Text;
        }
            
    }
}
