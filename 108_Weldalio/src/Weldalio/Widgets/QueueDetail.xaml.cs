using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// QueueDetail.xaml 的交互逻辑
    /// </summary>
    public partial class QueueDetail : UserControl
    {
        /// <summary>
        /// The constructor does not call InitializeComponent, so the named XAML elements are never
        /// created here.
        /// </summary>
        public QueueDetail()
        {
        }
    }
}
