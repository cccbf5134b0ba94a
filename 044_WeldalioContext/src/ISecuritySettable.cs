using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// For components that take a single security.
    /// </summary>
    public interface ISecuritySettable
    {
        Security Security { get; set; }
    }
}
