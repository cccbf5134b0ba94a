/*
 * A StackPanel that recolors its drop shadow from a theme brush key, both when the key is assigned
 * and when a theme color change is reported.
 */
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media;
namespace Weldalio.UI.Controls
{
    public class StackPanelWrapper : StackPanel,INewThemeColorChangedInterface
    {
        private string _dropShadowColor;
        public string DropShadowColor
        {
            get { return _dropShadowColor; }
            set
            {
                _dropShadowColor = value;
                ChangeShadowColor(_dropShadowColor);
            }   
        }
        public void HandleThemeColorChanged()
        {
            // Reapplies the stored key so the shadow takes the brush's current color.
            ChangeShadowColor(_dropShadowColor);
        }
        private void ChangeShadowColor(string colorKey)
        {
            // Without a DropShadowEffect, the key is only stored and nothing changes.
            if(Effect!=null)
            {
                DropShadowEffect dropShadow = Effect as DropShadowEffect;
                if(dropShadow!=null)
                {
                    dropShadow.Color=Theme.SolidColorBrushes[colorKey].Color;
                }
            }
        }
    }
}
