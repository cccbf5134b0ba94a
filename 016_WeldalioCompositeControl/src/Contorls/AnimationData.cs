using System.Windows;

namespace Weldalio.CompositeControl.Contorls
{
    /// <summary>
    /// Where a column's fly-over animation in the header drag list starts and ends (points in the
    /// animation layer), and the list it flies to.
    /// </summary>
    public class AnimationData
    {
        public Point Start { get; set; }

        public Point End { get; set; }

        public FrameworkElement TargetContainer { get; set; }
    }
}
