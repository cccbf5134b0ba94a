/*
 * A TextBlock subclass that holds a storyboard, settable only from inside the class, and a string
 * key-frame animation field.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 对双色字符串对象进行翻滚动画
    /// </summary>
    public class StringAnimationTextBlock : TextBlock
    {
        public Storyboard TextBlockStoryboard{get; private set;}

        /// <summary>
        /// 动画ps
        /// </summary>
        private readonly StringAnimationUsingKeyFrames keyFrames;
    }
}
