using System.Net;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module-initializer marker, which net48 does not define.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Weldalio.Tests.Services
{
    internal static class HttpListenerWarmUp
    {
        /// <summary>
        /// Under Mono, the code-pages encoding provider that AuthCenterService registers answers the
        /// system code page through a Windows-only API. HttpListener's request URI builder asks for
        /// that code page in its type initializer, which then fails and leaves every HttpListener
        /// of the test process deaf. Running that initializer when the test assembly loads, before
        /// any provider is registered, keeps the listeners of all tests working.
        /// </summary>
        [ModuleInitializer]
        internal static void Run()
        {
            var builder = typeof(HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder");
            if (builder != null)
            {
                RuntimeHelpers.RunClassConstructor(builder.TypeHandle);
            }
        }
    }
}
