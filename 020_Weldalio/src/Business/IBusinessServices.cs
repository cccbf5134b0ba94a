/*
 * Contract that gives business code access to the notification window service.
 */
using Weldalio.Notification;

namespace Weldalio.Business
{
    public interface IBusinessServices
    {
        IWindowsService WindowsService { get; }

    }
}
