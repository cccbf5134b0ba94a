/*
 * A singleton that forwards deep and shallow copy requests for any type to
 * Weldalio.Util.CommonHelpers.
 */
using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class ObjectHelper : Singleton<ObjectHelper>, IObjectHelper
    {
        //深copy
        public T DeepCopy<T>(T source)
        {
            return Weldalio.Util.CommonHelpers.DeepCopy<T>(source);
        }

        //浅copy
        public T ShallowCopy<T>(T original)
        {
            return Weldalio.Util.CommonHelpers.ShallowCopy(original);
        }
    }
}
