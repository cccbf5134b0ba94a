using System;

namespace Weldalio.Context
{
    /// <summary>
    /// Names the context interface that a class implements for IWeldalioContext.GetInterface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class WeldalioInterfaceAttribute : Attribute
    {
        public WeldalioInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }
}
