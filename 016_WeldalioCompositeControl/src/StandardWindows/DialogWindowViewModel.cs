using System.Windows;

namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// The texts of a DialogWindow; an empty RightButtonText hides the right button.
    /// </summary>
    public class DialogWindowViewModel
    {
        public string Title { get; set; } = "提示";

        public string ContentText { get; set; } = string.Empty;

        public string LeftButtonText { get; set; } = "确定";

        public string RightButtonText { get; set; } = "取消";

        public Visibility CheckBoxVisibility { get; set; } = Visibility.Collapsed;
    }

    /// <summary>
    /// The texts and closing of a MessageTipWindow.
    /// </summary>
    public class MessageTipWindowViewModel
    {
        public string Title { get; set; } = string.Empty;

        public string ContentPart1 { get; set; } = string.Empty;

        public bool IsAutoClose { get; set; }
    }
}
