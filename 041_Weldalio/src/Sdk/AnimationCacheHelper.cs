using System.Windows.Media.Animation;
using Weldalio.Table;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The shared double animations the widgets ask for: the table's cache (068 TableAnimationCacheHelper, one
    /// animation per from, to, duration and freeze flag). Without a duration it is 200 ms, the table's.
    /// </summary>
    public static class AnimationCacheHelper
    {
        /// <summary>
        /// With showEasineFunction the caller gets its own copy of the animation that slows down as it ends (the
        /// trade list's sliding hint), so the shared one stays plain.
        /// </summary>
        public static DoubleAnimation GetDoubleAnimation(double from_value, double to_value, double timeSpan = 200, bool isFreeze = false, bool showEasineFunction = false)
        {
            var animation = TableAnimationCacheHelper.GetDoubleAnimation(from_value, to_value, timeSpan, isFreeze);
            if (!showEasineFunction)
            {
                return animation;
            }
            var eased = animation.Clone();
            eased.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut };
            return eased;
        }
    }
}
