using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A board that rebuilds its content for another security.
    /// </summary>
    public interface i_reload_settable
    {
        void Reload(Security security);
    }
}
