/*
 * Provides the content of a confirmation dialog: a message, OK and Cancel buttons whose labels can
 * be replaced, and an optional "don't show again" checkbox. OK reports the checkbox through the
 * callback, sets the hosting window's DialogResult to true, closes it and raises OkClick. Cancel
 * sets false, closes and raises CancelClick. The hosting window must be shown with ShowDialog,
 * because setting DialogResult throws otherwise.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// MessagePromptControl.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePromptControl : Grid
    {
        #region 变量
        private string _configureKey;

        private Action<string> _noMoreShow;
        #endregion

        #region 构造函数
        public MessagePromptControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An empty label keeps the button text defined in the markup. The checkbox is made visible
        /// only when a configureKey is given, and checkCallBack later receives that key.
        /// </summary>
        public MessagePromptControl(string message, string btnOkContent = "", string btnCancelContent = "", string configureKey="", Action<string> checkCallBack = null)
            : this()
        {
            this.txtMessage.Text = message;
            if (!string.IsNullOrEmpty(btnOkContent))
            {
                this.btnOK.Content = btnOkContent;
            }
            if (!string.IsNullOrEmpty(btnCancelContent))
            {
                this.btnCancel.Content = btnCancelContent;
            }
            if(!string.IsNullOrEmpty(configureKey))
            {
                this._configureKey = configureKey;
                this.chkIgnore.Visibility = Visibility.Visible;
            }
            _noMoreShow = checkCallBack;

            var icon = new WeldalioIcon("DrawingGroup.About", BrushKeys.Gold7, BrushKeys.Gold7)
            {
                SizePattern = IconSizePattern.Designated12
            };

            this.gridIcon.Children.Add(icon);
        }
        #endregion

        #region 取消事件
        /// <summary>
        /// 取消事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(sender as DependencyObject);
            win.DialogResult = false;
            win.Close();

            CancelClick?.Invoke();
        }
        #endregion

        #region 确认事件
        /// <summary>
        /// 确认事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats the unset state as
            // unchecked. The callback runs before the window closes.
            if(this.chkIgnore.IsChecked == true)
            {
                this._noMoreShow?.Invoke(this._configureKey);
            }

            var win = Window.GetWindow(sender as DependencyObject);

            win.DialogResult = true;
            win.Close();

            // Subscribers are notified only after the window has been closed.
            OkClick?.Invoke();
        }

        /// <summary>
        /// 继续
        /// </summary>
        public event Action OkClick;

        /// <summary>
        /// 中断
        /// </summary>
        public event Action CancelClick;
        #endregion
    }
}
