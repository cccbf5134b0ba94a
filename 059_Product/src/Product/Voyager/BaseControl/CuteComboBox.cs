using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// デザイン設定済みのコンボボックスコントロール
    /// </summary>
    public class CuteComboBox : ComboBox
    {
        /// <summary>
        /// 通常のコンストラクタ
        /// </summary>
        public CuteComboBox() {}
    }
}
