/*
 * A StackPanel whose DropShadowEffect color follows a theme brush key. The key is applied when it
 * is assigned and applied again whenever HandleThemeColorChanged is called.
 */
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 阴影颜色随主题变化的 StackPanel
    /// </summary>
    public class StackPanelWrapper : StackPanel, INewThemeColorChangedInterface
    {
        private string _dropShadowColor;

        /// <summary>
        /// 阴影颜色关键字
        /// </summary>
        public string DropShadowColor
        {
            get => _dropShadowColor;
            set
            {
                _dropShadowColor = value;
                ChangeShadowColor(_dropShadowColor);
            }
        }

        public void HandleThemeColorChanged()
        {
            ChangeShadowColor(_dropShadowColor);
        }

        private void ChangeShadowColor(string colorKey)
        {
            // Nothing changes unless Effect is already a DropShadowEffect and the key is
            // non-empty. If the key is assigned before the effect, its color is applied only at
            // the next theme change call.
            if (Effect is not null)
            {
                if (Effect is DropShadowEffect shadow && !string.IsNullOrEmpty(colorKey))
                {
                    shadow.Color = Theme.SolidColorBrushes[colorKey].Color;
                }
            }
        }
    }
}
