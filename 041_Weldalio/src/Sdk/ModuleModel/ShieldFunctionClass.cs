using System.Linq;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 禁止交互扩展
    /// </summary>
    public static class ShieldFunctionClass
    {
        /// <summary>
        /// 属性是否禁止右键
        /// </summary>
        /// <param name="settable"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static bool IsShiledFunction(this IShieldFunctionSettable settable, ShieldFunctionType func)
        {
            // A null ShieldFunctions list means nothing is blocked.
            return (settable.ShieldFunctions != null && settable.ShieldFunctions.Contains(func));
        }
    }
}
