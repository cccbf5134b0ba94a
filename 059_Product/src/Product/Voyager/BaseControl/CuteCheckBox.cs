using System.Windows.Controls;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// デザイン設定済みのチェックボックスコントロール
    /// </summary>
    public class CuteCheckBox : CheckBox
    {
        /// <summary>
        /// 通常のコンストラクタ
        /// </summary>
        public CuteCheckBox() : base()
        {
        }
    }
}
