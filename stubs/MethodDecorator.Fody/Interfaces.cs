// Stand-in for MethodDecorator.Fody: the interfaces a decorator attribute implements. No weaver
// runs at build time, so these are not called around the methods an attribute marks.
using System;
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces
{
    public interface IMethodDecorator
    {
        void Init(object instance, MethodBase method, object[] args);
        void OnEntry();
        void OnExit();
        void OnException(Exception exception);
    }

    public interface IPartialDecoratorExit1
    {
        void OnExit(object returnValue);
    }
}

// A namespace that the project imports without using any of its types.
namespace MethodDecorator.Fody.OrderingPrecedence { internal static class NamespaceMarker { } }
