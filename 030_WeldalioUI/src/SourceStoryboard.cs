/*
 * Returns the storyboard stored as a theme resource under the given key, through the single
 * instance Current; the result is whatever Theme.ResourceAs yields.
 */
using System.Windows.Media.Animation;

namespace Weldalio.UI
{
    /// <summary>
    /// 动画管理器
    /// </summary>
    public class SourceStoryboard
    {
        //在类中设置一个私有的静态变量，用来保存类的唯一的实例
        internal static SourceStoryboard Current { get; set; } = new SourceStoryboard();
        //设置类的构造函数为私有的，是为了保证该类不被实例化
        private SourceStoryboard()
        {
        }

        public Storyboard this[string storyboardkey]
        {
            get
            {
                return Theme.ResourceAs<Storyboard>(storyboardkey);
            }
        }
    }
}
