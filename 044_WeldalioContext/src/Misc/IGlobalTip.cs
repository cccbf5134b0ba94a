/*
 * Shows a tip element against a target with an offset and WPF placement mode, and hides it again.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Weldalio.Context.Misc
{
		public interface IGlobalTip : IWeldalioInterface
		{
				void ShowTip(UIElement tipContent, UIElement placementTarget, Point offset, PlacementMode Placement);

				void HideTip(UIElement parentUI);
		}
}
