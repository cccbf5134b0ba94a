#region Namespace
using System.Windows.Controls;
#endregion

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ElfListBoxItem is a ListBoxItem.
    /// </summary>
    public class ElfListBoxItem : ListBoxItem
    {
        #region Default Constructor

        /// <summary>
        /// Creates a new ElfListBoxItem.
        /// </summary>
        public ElfListBoxItem() : base()
        {
        }

        #endregion
    }
}
