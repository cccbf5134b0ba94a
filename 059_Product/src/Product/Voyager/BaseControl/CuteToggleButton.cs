using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.NanoApps;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// ツールバーのトグルボタンで使用するデザイン設定済みボタン
    /// </summary>
    public class CuteToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// 通常のコンストラクタ
        /// </summary>
        public CuteToggleButton()
        {
        }    
    }
}
