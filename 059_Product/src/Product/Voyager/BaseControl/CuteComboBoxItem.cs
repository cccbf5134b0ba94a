using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// コンボボックスのデザイン設定済みアイテム
    /// </summary>
    public class CuteComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// 標準のコンストラクタ
        /// </summary>
        public CuteComboBoxItem()
        {
        }
    }
}
