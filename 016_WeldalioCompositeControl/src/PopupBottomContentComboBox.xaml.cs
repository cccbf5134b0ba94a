/*
 * A ComboBox that loads its markup through InitializeComponent and adds one dependency property,
 * PopupBottomContent, holding any object for that markup to use. It is registered without
 * metadata, so it defaults to null and has no change callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// PopupBottomContentComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class PopupBottomContentComboBox : ComboBox
    {

        public static readonly DependencyProperty PopupBottomContentProperty =
            DependencyProperty.Register("PopupBottomContent", typeof(object),
            typeof(PopupBottomContentComboBox));

        public PopupBottomContentComboBox()
        {
            InitializeComponent();
        }
        public object PopupBottomContent
        {
            get
            {
                return GetValue(PopupBottomContentProperty);
            }
            set
            {
                SetValue(PopupBottomContentProperty, value);
            }
        }
    }
}
