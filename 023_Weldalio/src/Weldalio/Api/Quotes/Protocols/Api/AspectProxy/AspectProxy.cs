namespace Weldalio.Api.Quotes.Protocols.Api.AspectProxy
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using Weldalio.Core;

    /// <summary>
    /// Wraps a T so that calls to methods marked with ServiceAtribute first run the attribute's
    /// Before hook against the shared data accessor.
    /// </summary>
    public class AspectProxy<T> : DispatchProxy where T : class
    {
        private T __abstractType;

        public AspectProxy()
        {
        }
        /// <summary>
        /// The returned object is a new proxy; the instance this is called on also keeps the target
        /// but does not route any calls.
        /// </summary>
        public T Create(T target)
        {
            this.__abstractType = target;
            // Create the Aspect Decorating Proxy.
            // The created object Type is the type of your concrete DomainService class.
            // DispatchProxy will dynamically create a type "subclass" of your given
            // concrete service type.
            var proxyObj = DispatchProxy.Create<T, AspectProxy<T>>() as AspectProxy<T>;
            // Set the real (concrete) subject in the proxy (decorator).
            proxyObj.__abstractType = target;
            return proxyObj as T;
        }

        /// <summary>
        /// reload Invoke function
        /// </summary>
        /// <param name="targetMethod"></param>
        /// <param name="args"></param>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            object result;
            // Attribute lookup runs on every call, including inherited attributes.
            ServiceAtribute att = targetMethod.GetCustomAttribute<ServiceAtribute>(true);
            if (att != null)
            {
                // Before runs ahead of the real call; if it throws, the target method is never
                // invoked.
                att.Before(DataCenter.DataAccessor);
                result = targetMethod.Invoke(__abstractType, args);
                return result;
            }
            else
                return targetMethod.Invoke(__abstractType, args);
        }
    }
}
