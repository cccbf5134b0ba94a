/*
 * Exposes the window service to business code, creating one WeldalioWindowsService on first access
 * and returning that same instance afterwards.
 */
using Product.Voyager.Injection.BusinessServices;
using System;

namespace Product.Voyager.Injection
{
    class WeldalioBusinessServices : Weldalio.Business.IBusinessServices
    {
        Lazy<WeldalioWindowsService> _windowService = new Lazy<WeldalioWindowsService>();
        public Weldalio.Notification.IWindowsService WindowsService { get { return _windowService.Value; } }

    }
}
