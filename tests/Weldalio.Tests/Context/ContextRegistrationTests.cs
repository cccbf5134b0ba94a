using System;
using System.Collections.Generic;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The start hands the program's interface factory to WeldalioContextHelper.RegisterInterfaces;
    /// the services it registers are then reached through the factory, as the plug-ins reach them.
    /// </summary>
    public class ContextRegistrationTests
    {
        private sealed class Factory : IInterfaceFactory
        {
            private readonly Dictionary<Type, Func<IWeldalioInterface>> _resolvers = new Dictionary<Type, Func<IWeldalioInterface>>();
            public T GetInterface<T>() where T : IWeldalioInterface
                => _resolvers.TryGetValue(typeof(T), out var r) ? (T)r() : default(T);
            public bool AddInterfaceInstance<T>(T iface) where T : IWeldalioInterface => AddInterfaceResolver<T>(() => iface);
            public bool AddInterfaceResolver<T>(Func<IWeldalioInterface> resolver) where T : IWeldalioInterface
            {
                _resolvers[typeof(T)] = resolver;
                return true;
            }
            public bool AddInterfaceSingleton<T, TImpl>() where T : IWeldalioInterface where TImpl : T, new()
            {
                var one = new Lazy<IWeldalioInterface>(() => new TImpl());
                return AddInterfaceResolver<T>(() => one.Value);
            }
        }

        [Fact]
        public void RegisteredContextServesTheMiscHelpersServices()
        {
            var factory = new Factory();
            WeldalioContextHelper.RegisterInterfaces(factory, null);

            IMiscHelper misc = factory.GetInterface<IMiscHelper>();
            Assert.NotNull(misc);
            var fields = new Dictionary<string, object> { { "name", "--" }, { "code", "600000" } };
            Assert.False(misc.LegalJudge.GetLegalString(fields, "name", out _));
            Assert.True(misc.LegalJudge.GetLegalString(fields, "code", out string code));
            Assert.Equal("600000", code);
            Assert.Contains(NotificationTypes.StockWarn, misc.NotificationTypeManager.KeyList);
            Assert.Same(factory.GetInterface<IAppBusiness>(), factory.GetInterface<IAppBusiness>());
            Assert.NotNull(factory.GetInterface<IUserBusiness>());
        }

        [Fact]
        public void StartRegistrationMakesTheSharedContextResolveTheLibrarysServices()
        {
            // The call with which the B2B start (B2BApplication.StartModuleHost) and Voyager's start register.
            WeldalioInterfaceHelper.GetInstance().RegisterInterfaces();

            IWeldalioContext context = WeldalioContextHelper.WeldalioContext;
            Assert.Same(WeldalioInterfaceHelper.GetInstance().WeldalioContext, context);
            Assert.Same(context, Weldalio.NanoApps.NanoContextHelper.WeldalioContext);
            Assert.NotNull(context.MiscHelper.LegalJudge);
            Assert.Same(context.AppBusiness, context.GetInterface<IAppBusiness>());
            Assert.NotNull(WeldalioContextHelper.MarkManager);
            Assert.Null(context.GetInterface<ILoginCommand>());
        }
    }
}
