using System;
using Weldalio.Util;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The context's implementations are internal to Weldalio; the program reaches each one as
    /// Singleton&lt;T&gt;.GetInstance(), and so do the tests, through the interface it serves.
    /// </summary>
    internal static class ContextTestSupport
    {
        public static T Instance<T>(string typeName)
        {
            Type type = typeof(Weldalio.Context.IWeldalioInterface).Assembly.GetType(typeName, true);
            return (T)typeof(Singleton<>).MakeGenericType(type).GetMethod("GetInstance").Invoke(null, null);
        }
    }
}
