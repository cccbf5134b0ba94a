using System;
using System.Collections.Concurrent;
using System.IO;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The application's services: the implementations the host registers under their interfaces
    /// (GetService returns null for an interface nothing registered), and the user's configuration
    /// models (ConfigAccessor), kept as JSON files under users\config beside the program unless the
    /// host points it elsewhere. Its type is named UserConfigStore, so that a file importing both
    /// Jalsavan.Sdk and this class statically sees one ConfigAccessor.
    /// </summary>
    public static class AppService
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static UserConfigStore ConfigAccessor { get; set; } =
            new UserConfigStore(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config"));

        public static void RegisterService<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }

        public static T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }

        /// <summary>The trade client's transactions; null while no trading host registered them.</summary>
        public static Weldalio.Interface.ITradeDataCenter TradeDataCenter => GetService<Weldalio.Interface.ITradeDataCenter>();

        /// <summary>The application-wide notices: <see cref="ConsoleEvents"/> under this name, the same events.</summary>
        public abstract class ConsoleEvent : ConsoleEvents
        {
        }
    }
}
