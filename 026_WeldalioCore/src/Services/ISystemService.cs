/*
 * Contract for a service with an ID and description, started asynchronously but stopped
 * synchronously; IUserService extends it with an asynchronous SwitchUser step.
 */
using System.Threading.Tasks;

namespace Weldalio.Core.Services
{
    public interface ISystemService
    {
        Task StartService();

        void StopService();

        string Description { get; }

        string ServiceID { get; }
    }

    public interface IUserService : ISystemService
    {
        /// <summary>
        /// 切换用户时执行
        /// </summary>
        Task SwitchUser();

    }
}
