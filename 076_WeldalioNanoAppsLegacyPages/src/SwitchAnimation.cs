/*
 * Plays a page switch on one container. Play raises BeforeAnimation, then fills the hide
 * storyboard according to the AnimationType flags and starts it. Its completion handler fills the
 * reveal storyboard, and AfterAnimation is raised when that completes. TimeSpan sets every
 * animation length.
 */
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// Told before a page switch hides the outgoing page and after it has shown the incoming one.
    /// </summary>
    public delegate void SwitchAnimationHandler();

    /// <summary>
    /// Two-phase page switch: storyboard hides the outgoing element, then its Completed handler
    /// swaps visibility and runs revealStoryboard to reveal the incoming one.
    /// </summary>
    public class SwitchAnimation
    {
        Storyboard storyboard = new Storyboard();
        Storyboard revealStoryboard = new Storyboard();
        FrameworkElement Item1;
        FrameworkElement Item2;

        public bool Enabled { get; set; } = true;
        /// <summary>
        /// The default of 1000 ms gives a 0.5 s fade-out and a 0.2 s fade-in.
        /// </summary>
        public TimeSpan TimeSpan { get; set; } = TimeSpan.FromMilliseconds(1000);
        public event SwitchAnimationHandler BeforeAnimation;
        public event SwitchAnimationHandler AfterAnimation;

        private FrameworkElement AnimationContainer { get; set; }

        public SwitchAnimation(AnimationType animationType, FrameworkElement animationContainer)
        {
            AnimationType = animationType;
            AnimationContainer = animationContainer;
        }
        private void RevealStoryboard_Completed(object sender, EventArgs e)
        {
            revealStoryboard.Completed -= RevealStoryboard_Completed;
            AfterAnimation?.Invoke();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The handler detaches itself, so it runs once for each subscription made in Play.
            storyboard.Completed -= Storyboard_Completed;

            if (Item1 != null)
            {
                Item1.Visibility = Visibility.Collapsed;

            }
            Item2.Visibility = Visibility.Visible;

            // When disabled, the swap happens without a reveal and AfterAnimation is not raised.
            if (!Enabled) return;
            // This is one fifth of TimeSpan, so 200 ms at the default; the flow animations also
            // get 500 ms and 100 ms.
            var tmpTimespan = TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 5);
            // FlowInOneWay takes precedence over FlowInCenter; FadeIn is added either way, so it
            // can combine with a flow.
            if (AnimationType.HasFlag(AnimationType.FlowInOneWay))
                AnimationEx.AddFlowAnimation(Item2, revealStoryboard, new LinearGradientBrush()
                {
                    StartPoint = new System.Windows.Point(0, 0),
                    EndPoint = new System.Windows.Point(1, 1)
                }, TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 2), TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 10), tmpTimespan, FlowType.FlowInFromStart);
            else if (AnimationType.HasFlag(AnimationType.FlowInCenter))
                AnimationEx.AddFlowAnimation(Item2, revealStoryboard, new RadialGradientBrush()
                {
                    Center = new System.Windows.Point(0.5, 1),
                    GradientOrigin = new System.Windows.Point(0.5, 1),
                    RadiusX = 2,
                    RadiusY = 2
                }, TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 2), TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 10), tmpTimespan, FlowType.FlowInFromStart);
            if (AnimationType.HasFlag(AnimationType.FadeIn))
                AnimationEx.AddFade(Item2, revealStoryboard, true, tmpTimespan.TotalSeconds);
            // Begun as controllable against the container, so Play can later call SkipToFill with
            // the same container.
            revealStoryboard.Begin(AnimationContainer, true);
        }

        private AnimationType AnimationType { get; set; }

        /// <summary>
        /// Play animation.
        /// </summary>
        /// <param name="item1">Current Item to hide.</param>
        /// <param name="item2">Item to show.</param>
        public void Play(FrameworkElement item1, FrameworkElement item2)
        {
            BeforeAnimation?.Invoke();

            // Any running switch is jumped to its end and emptied before a new one is built. Both
            // handlers are detached first so they are never attached twice.
            storyboard.SkipToFill(AnimationContainer);
            storyboard.Children.Clear();

            revealStoryboard.SkipToFill(AnimationContainer);
            revealStoryboard.Children.Clear();

            storyboard.Completed -= Storyboard_Completed;


            revealStoryboard.Completed -= RevealStoryboard_Completed;

            Item1 = item1;
            Item2 = item2;


            if (!Enabled)
            {
                Storyboard_Completed(null, null);
                return;
            }
            storyboard.Completed += Storyboard_Completed;


            revealStoryboard.Completed += RevealStoryboard_Completed;

            if (item1 != null)
            {
              
                // Only one hide animation is added, with FadeOut checked first; Rotation3DOut adds
                // none.
                if (AnimationType.HasFlag(AnimationType.FadeOut))
                    AnimationEx.AddFade(item1, storyboard, false, TimeSpan.TotalSeconds / 2);
                else if (AnimationType.HasFlag(AnimationType.Rotation3DOut))
                    ;
                else if (AnimationType.HasFlag(AnimationType.FlowOutCenter))
                    AnimationEx.AddFlowAnimation(item1, storyboard, new RadialGradientBrush()
                    {
                        Center = new System.Windows.Point(0.5, 1),
                        GradientOrigin = new System.Windows.Point(0.5, 1),
                        RadiusX = 2,
                        RadiusY = 2
                    }, TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 2), TimeSpan.FromMilliseconds(TimeSpan.TotalMilliseconds / 10), TimeSpan.FromMilliseconds(0), FlowType.FlowOutFromStart);
            }

            storyboard.Begin(AnimationContainer, true);
            // With no outgoing element there is nothing to hide, so the incoming one is shown and
            // revealed at once.
            if (item1 == null)
                Storyboard_Completed(null, null);
        }
    }
}
