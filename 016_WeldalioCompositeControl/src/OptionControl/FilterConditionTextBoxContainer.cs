using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// One range condition of the option watch board's filters: its DisplayName, the boxes it holds
    /// (minimum ~ maximum) and its unit (Message) after them, in one row.
    /// </summary>
    public class FilterConditionTextBoxContainer : StackPanel
    {
        private readonly TextBlock _displayNameText = new TextBlock { Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock _messageText = new TextBlock { Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        public FilterConditionTextBoxContainer()
        {
            Orientation = Orientation.Horizontal;
            VerticalAlignment = VerticalAlignment.Center;
            _displayNameText.SetForegroundKey(BrushKeys.C2);
            _messageText.SetForegroundKey(BrushKeys.C2);
            Children.Add(_displayNameText);
        }

        public string DisplayName
        {
            get => _displayNameText.Text;
            set => _displayNameText.Text = value;
        }

        public string Message
        {
            get => _messageText.Text;
            set => _messageText.Text = value;
        }

        /// <summary>The unit goes last, after the boxes that the view adds.</summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Children.Add(_messageText);
        }
    }
}
