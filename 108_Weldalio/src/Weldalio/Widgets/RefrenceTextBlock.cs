/*
 * A TextBlock whose foreground is set through SetForegroundKey to the Brush.DataFieldValue key
 * when it is constructed.
 */
namespace Weldalio.Widgets
{
    using Weldalio.UI.Controls;
    using System.Windows.Controls;
    using Weldalio.UI;

    /// <summary>
    /// RefrenceTextBlock
    /// </summary>
    public class RefrenceTextBlock : TextBlock
    {
        /// <summary>
        /// Initialize
        /// </summary>
        public RefrenceTextBlock()
        {
            this.SetForegroundKey("Brush.DataFieldValue");
        }
    }
}
