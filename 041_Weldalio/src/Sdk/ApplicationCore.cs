/*
 * Base WPF Application that owns one process-wide Autofac container and looks services up in it.
 * The first constructed instance builds the container, letting a subclass register services
 * through the Initialize override, and then registers a fixed set of RPC and trading services with
 * Jalsavan.Sdk.AppService. After that, the static GetService and GetRequiredService resolve from
 * the shared container, and GetService falls back to a cached built-in default for types listed in
 * _defaultImplementations.
 */
using Weldalio.Context;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using Autofac;

namespace Weldalio.Sdk
{
    public abstract class ApplicationCore : Application
    {
        private static readonly ConcurrentDictionary<Type, object> _defaultInstanceCache = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// Fallback factories used only when the container has no registration for the type;
        /// ProductConfigService falls back to a new DefaultProductConfig.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> _defaultImplementations = new Dictionary<Type, Func<object>>()
        {
            { typeof(ProductConfigService),() => { return new DefaultProductConfig(); } }
        };
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Static, so every subclass and every instance share one container; it stays null until
        /// the first constructor finishes InitContainer.
        /// </summary>
        private static IContainer _container;

        protected ApplicationCore()
        {
            // Called from the base constructor, so the virtual Initialize runs before any derived
            // constructor body; overrides must not rely on fields that those bodies set.
            InitContainer();
        }

        private void InitContainer()
        {
            if (_container == null)
            {
                lock (_lockObj)
                {
                    // Checked both outside and inside the lock, so only the first construction
                    // builds the container and registers the AppService services, even if two
                    // instances are created at once; later instances reuse it.
                    if (_container == null)
                    {
                        var containerBuilder = new ContainerBuilder();
                        Initialize(containerBuilder);
                        _container = containerBuilder.Build();
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.Rpc.IConsoleEventService>(new Weldalio.Interface.Rpc.ConsoleEventService());
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.Rpc.ICodeDBAccessorService>(new Weldalio.Interface.Rpc.CodeDBAccessorService());
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.Rpc.IFutureOrderHelperService>(new Weldalio.Interface.Rpc.FutureOrderHelperService());
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.Rpc.IWarnManagerService>(new Weldalio.Interface.Rpc.WarnManagerService());
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.Rpc.IWindowManageService>(new Weldalio.Interface.Rpc.WindowManageService());
                        Jalsavan.Sdk.AppService.RegisterService<Weldalio.Interface.ITradeEntryService>(new Weldalio.Interface.TradeEntryService());
                    }
                }
            }
        }

        protected virtual void Initialize(ContainerBuilder collection)
        {
        }

        /// <summary>
        /// 尝试获取服务
        /// </summary>
        public static T? GetService<T>() where T : class
        {
            // Requires an ApplicationCore to have been constructed; before that, _container is
            // null and this call throws NullReferenceException.
            if (_container.TryResolve(out T service))
            {
                return service;
            }
            else
            {
                if (_defaultImplementations.TryGetValue(typeof(T), out var createFunc))
                {
                    // The container is asked first on every call, so a real registration always
                    // wins; a default is created on first request and cached, so later calls
                    // return the same object.
                    if (_defaultInstanceCache.TryGetValue(typeof(T), out object value))
                    {
                        return (T)value;
                    }

                    object instance = createFunc();
                    _defaultInstanceCache[typeof(T)] = instance;
                    return (T)instance;
                }
                else
                {
                    // A type with neither a registration nor a default gives null, which callers
                    // must check.
                    return null;
                }
            }
        }

        /// <summary>
        /// 强制获取服务 若未注册 则抛出异常
        /// </summary>
        public static T GetRequiredService<T>() where T : class
        {
            // Unlike GetService, the defaults are not consulted; Autofac throws when T is not
            // registered.
            return _container.Resolve<T>();
        }
    }
}
