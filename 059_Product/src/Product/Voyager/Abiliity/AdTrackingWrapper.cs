/*
 * Provides one shared entry point to ad tracking wrappers. On first access to Instance, the
 * service is built, and Init looks in the application base directory for each known DLL name. A
 * provider is registered only when its file is present. Callers fetch a typed wrapper with
 * TryGetAdWrapper; at shutdown, Release tells every registered wrapper to release and then empties
 * the registry. Init runs only when the instance is created, so after Release the same instance
 * stays in place with no providers and later lookups fail.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Product.Voyager.Abiliity
{
    public interface IAdTrackingWrapper
    {
        void Release();
    }

    public interface IMicrosoftAdTrackingWrapper : IAdTrackingWrapper
    {
        int UETInit(string registryKey, string productId, int tagId);
        int UETTrackGoal(string action, string label, string category, double revenue, string currency);
        /// <summary>
        /// The caller supplies a StringBuilder with room for bufferSize characters, and the result
        /// comes back through it.
        /// </summary>
        int UETGetClickId([Out] StringBuilder buffer, int bufferSize);
        void UETShutdown();
        int UEDTagId { get; }
        string UEDProductId { get; }
    }

    public enum AdServiceProvider
    {
        MicrosoftUED = 0,
    }

    public class AdTrackingService
    {
        static AdTrackingService _instance;
        /// <summary>
        /// Maps a DLL file name to its provider; adding a provider needs an entry here and a
        /// matching case in Init.
        /// </summary>
        static Dictionary<string, AdServiceProvider> AdProviderDllNames { get; } = new Dictionary<string, AdServiceProvider>
            {
                {"Weldalio.UetWrapper.dll", AdServiceProvider.MicrosoftUED }
            };
        IDictionary<AdServiceProvider, IAdTrackingWrapper> Providers { get; } = new Dictionary<AdServiceProvider, IAdTrackingWrapper>();

        public static AdTrackingService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdTrackingService();
                    _instance.Init();
                }
                return _instance;
            }
        }

        void Init()
        {
            foreach (var kv in AdProviderDllNames)
            {
                var dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, kv.Key);
                if (File.Exists(dll))
                {
                    Logger.Info($"{nameof(AdTrackingService)} {kv.Key}  Init!!!", true);
                    switch (kv.Value)
                    {
                        case AdServiceProvider.MicrosoftUED:
                            Providers[kv.Value] = MicrosoftUetAdkWrapper.Instance;
                            break;
                    }

                }
            }
        }

        public bool TryGetAdWrapper<T>(AdServiceProvider adProvider, out T adWrapper) where T : IAdTrackingWrapper
        {
            adWrapper = default;
            if (this.Providers.TryGetValue(adProvider, out var wrapper))
            {
                // The cast throws InvalidCastException if the registered wrapper is not a T.
                adWrapper = (T)wrapper;
                if (!object.Equals(adWrapper, default(T)))
                {
                    return true;
                }

            }

            // Reached when the provider was never registered, for example because its DLL was
            // absent when Init ran.
            Logger.Error($"{nameof(AdTrackingService)}:  GetAdWrapper {adProvider} Failed", true);
            return false;
        }

        public void Release()
        {
            foreach (var wrapper in Providers)
            {
                wrapper.Value.Release();
            }

            this.Providers.Clear();
            Logger.Info($"{nameof(AdTrackingService)}  Dispose!!!", true);
        }
    }
}
