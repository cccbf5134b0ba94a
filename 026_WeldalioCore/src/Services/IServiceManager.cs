/*
 * Contract for a manager that registers and unregisters system services, starts and stops them,
 * and exposes asynchronous hooks for application start and session switches.
 */
using System.Threading.Tasks;

namespace Weldalio.Core.Services
{
    public interface IServiceManager
    {
        Task OnStarted();

        /// <summary>切换用户后，调用IUserService.SwitchUser</summary>
        Task OnSessionSwitched();

        /// <summary>执行服务系统的StartService</summary>
        /// <param name="service"></param>
        void StartService(ISystemService service);

        void StopService(ISystemService service);

        void RegisterAsService(ISystemService service);

        void UnRegisterService(ISystemService service);
    }
}
