/*
 * Looks up a theme string resource by key through the single instance Current. When the lookup
 * yields null, the key itself is returned.
 */
namespace Weldalio.UI
{
    public class SourceString
    {
        //在类中设置一个私有的静态变量，用来保存类的唯一的实例
        internal static SourceString Current { get; set; } = new SourceString();
        //设置类的构造函数为私有的，是为了保证该类不被实例化
        private SourceString()
        {
        }

        public string this[string stringkey]
        {
            get
            {
                return Theme.ResourceAs<string>(stringkey) ?? stringkey;
            }
        }
    }
}
