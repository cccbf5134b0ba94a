/*
 * Code-behind for a WPF Border whose content is defined in its XAML and loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk.StockWarn
{
    public partial class WeChatSubscribeWidget : Border
    {
        /// <summary> 构造 </summary>
        public WeChatSubscribeWidget()
        {
            InitializeComponent();
        }
    }
}
