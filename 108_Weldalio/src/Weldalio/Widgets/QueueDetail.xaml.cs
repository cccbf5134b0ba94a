using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// QueueDetail.xaml 的交互逻辑
    /// </summary>
    public partial class QueueDetail : UserControl
    {
        /// <summary>
        /// The constructor calls InitializeComponent, so the named XAML elements are
        /// created here.
        /// </summary>
        public QueueDetail()
        {
            InitializeComponent();
        }
    }
}
