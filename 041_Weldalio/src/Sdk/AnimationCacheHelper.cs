using System.Windows.Media.Animation;
using Weldalio.Table;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The shared double animations the widgets ask for: the table's cache (068 TableAnimationCacheHelper, one
    /// animation per from, to, duration and freeze flag). Without a duration it is 200 ms, the table's (Ruling 3).
    /// </summary>
    public static class AnimationCacheHelper
    {
        public static DoubleAnimation GetDoubleAnimation(double from_value, double to_value, double timeSpan = 200, bool isFreeze = false)
        {
            return TableAnimationCacheHelper.GetDoubleAnimation(from_value, to_value, timeSpan, isFreeze);
        }
    }
}
