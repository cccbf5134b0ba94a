/*
 * Holds one process-wide resolver delegate through which callers fetch IContextService
 * implementations by interface type. Initialize must run before any Get. A second Initialize
 * throws until Reset clears the delegate. Get wraps any failure from the resolver or the cast in
 * InvalidOperationException.
 */
using System;

namespace Weldalio.Context
{
    public static class ContextServiceLocator
    {
        private static readonly object SyncRoot = new object();
        private static Func<Type, object> _resolver;

        public static void Initialize(Func<Type, object> resolver)
        {
            if (resolver == null)
            {
                throw new ArgumentNullException(nameof(resolver));
            }

            lock (SyncRoot)
            {
                if (_resolver != null)
                {
                    throw new InvalidOperationException("ContextServiceLocator 已经初始化，不能重复初始化。");
                }

                _resolver = resolver;
            }
        }

        public static TInterface Get<TInterface>() where TInterface : class, IContextService
        {
            // Reading the field once into a local keeps a concurrent Reset from nulling the
            // delegate between the check and the call, so reads need no lock.
            Func<Type, object> resolver = _resolver;
            if (resolver == null)
            {
                throw new InvalidOperationException("ContextServiceLocator 尚未初始化，请先在 Bootstrapper 中完成初始化。");
            }

            try
            {
                // A null returned by the resolver passes through the cast and comes back as null
                // without an exception.
                return (TInterface)resolver(typeof(TInterface));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("没有找到接口 " + typeof(TInterface).FullName + " 的注册实现。", ex);
            }
        }

        public static void Reset()
        {
            lock (SyncRoot)
            {
                _resolver = null;
            }
        }
    }
}
