/*
 * A SimpleSvgButton whose icon stretches uniformly, and whose IsChecked override only stores the
 * flag. Unlike the base, it ignores IsEnabled and leaves the brushes unchanged.
 */
#region

using System.Windows.Media;

#endregion

namespace Weldalio.UI.Controls
{
    public class TipSvgButton : SimpleSvgButton
    {
        private bool _isChecked
;

        public TipSvgButton() => MainIcon.IconStretch = Stretch.Uniform;

        public override bool IsChecked
        {
            get => _isChecked
;
            set => _isChecked = value;
        }
    }
}
