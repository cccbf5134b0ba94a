/*
 * Wraps an object behind interface T in a dispatch proxy that forwards every call to it. For a
 * method carrying ServiceAtribute, the proxy first runs that attribute's Before hook against the
 * shared data accessor.
 */
using System.Reflection;

namespace Weldalio.Api.Quotes.Protocols.Api.AspectProxy;

public class AspectProxy<T>: DispatchProxy
    where T : class
{
    private T? _target;

    /// <summary>
    /// Must be called on an existing instance; the proxy it returns holds its own reference to the
    /// target.
    /// </summary>
    public T? Create(T target)
    {
        _target = target;
        var proxy = Create<T, AspectProxy<T>>() as AspectProxy<T>;
        
        proxy!._target = target;
        
        return proxy as T;
    }

    protected override object? Invoke(MethodInfo targetMethod, object?[]? args)
    {
        var attr = targetMethod.GetCustomAttribute<ServiceAtribute>(true);
        if (attr != null)
        {
            attr.Before(Core.DataCenter.DataAccessor);
            return targetMethod.Invoke(_target, args);
        }

        return targetMethod.Invoke(_target, args);
    }
}
