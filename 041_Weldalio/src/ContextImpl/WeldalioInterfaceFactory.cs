/*
 * Keeps three per-type registries of service interfaces and resolves a requested interface type
 * from them in a fixed order: a stored instance first, then a registered singleton implementation
 * type, then a resolver delegate. A singleton implementation is created on first request and
 * stored with the instances, so later calls take the first branch. Resolver results are not
 * stored, so the delegate runs on every request. All registrations use TryAdd, so the first
 * registration for a type wins and later ones return false.
 */
using Weldalio.Context;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;

namespace Weldalio.ContextImpl
{
    public class WeldalioInterfaceFactory : Singleton<WeldalioInterfaceFactory>, IInterfaceFactory
    {
        ConcurrentDictionary<Type, IWeldalioInterface> _interfaces = new ConcurrentDictionary<Type, IWeldalioInterface>();
        ConcurrentDictionary<Type, Func<IWeldalioInterface>> _interfacesFactory = new ConcurrentDictionary<Type, Func<IWeldalioInterface>>();
        ConcurrentDictionary<Type, Type> _interfacesSingleTypes = new ConcurrentDictionary<Type, Type>();

        private WeldalioInterfaceFactory()
        {
        }

        /// <summary>
        /// 获取接口实例
        /// </summary>
        public T GetInterface<T>() where T : IWeldalioInterface
        {
            // 先从接口集合中读
            _interfaces.TryGetValue(typeof(T), out var rsl);
            // A missing key leaves rsl null, which fails this test and falls through to the
            // singleton and resolver lookups.
            if (rsl is T iface) return iface;

            // 如果是单例接口，则查找类型集合，创建实例并保存在接口集合中，然后返回
            _interfacesSingleTypes.TryGetValue(typeof(T), out var type);
            if (type != null)
            {
                // Two threads racing here can each create an instance. GetOrAdd keeps the first, and
                // both threads return that stored object.
                var obj = Activator.CreateInstance(type);
                if (obj is T singleIface)
                {
                    return (T)_interfaces.GetOrAdd(typeof(T), singleIface);
                }
                return default(T);
            }

            // 查找接口实例构造器
            _interfacesFactory.TryGetValue(typeof(T), out var resolver);
            // An instance stored by AddInterfaceInstance, or a created singleton for the same
            // type, shadows any resolver because those lookups run first.
            if (resolver != null)
            {
                // 构建接口实例
                var obj = resolver();
                if (obj is T t) return t;
            }
			return default(T);
		}

        /// <summary>
        /// 添加接口实例至接口集合中
        /// </summary>
        public bool AddInterfaceInstance<T>(T iface) where T : IWeldalioInterface
        {
            return _interfaces.TryAdd(typeof(T), iface);
        }

        /// <summary>
        /// 添加接口实例构建器
        /// </summary>
        public bool AddInterfaceResolver<T>(Func<IWeldalioInterface> resolver) where T : IWeldalioInterface
        {
            return _interfacesFactory.TryAdd(typeof(T), resolver);
        }

        /// <summary>
        /// 添加单例接口实例类型
        /// </summary>
        public bool AddInterfaceSingleton<T, TImpl>() where T : IWeldalioInterface where TImpl : T, new()
        {
            return _interfacesSingleTypes.TryAdd(typeof(T), typeof(TImpl));
        }
    }
}
