/*
 * Exposes the BaseSet and ListOperation singletons and re-raises the module host's SettingsApplied
 * as SystemConfigApplied.
 */
using System;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.Context.Misc
{
    internal class SystemConfig : Singleton<SystemConfig>, ISystemConfig
    {
        public SystemConfig()
        {
            // The lambda reads SystemConfigApplied when it is raised, so subscribers added after
            // construction are still notified.
            ModuleHost.SettingsApplied += () =>
            {
                SystemConfigApplied?.Invoke();
            };
        }

        public IBaseSet BaseSet => Singleton<BaseSet>.GetInstance();

        public IListOperation ListOperation => Singleton<ListOperation>.GetInstance();


        public event Action SystemConfigApplied;
    }
}
