using System;

namespace Weldalio.Core
{
    /// <summary>
    /// Marks a request helper that code-coverage runs leave out (the extension methods of
    /// DataCenterExtension that only pass a request on to a server).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false)]
    public sealed class ExcluedFromCodeCoverageAttribute : Attribute
    {
    }
}
