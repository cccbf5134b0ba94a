using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A control that takes the security a list or grid goes to (048's security list and 111's grid hand it to every
    /// such control under the main window).
    /// </summary>
    public interface ISetFunctionSearchSecurity
    {
        void SetSecurity(Security security);
    }
}
