using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// For components that take a single security. It is the module framework's
    /// Weldalio.Sdk.ModuleModel.ISecuritySettable under this namespace, so the widgets'
    /// security fan-out reaches its implementers too.
    /// </summary>
    public interface ISecuritySettable : Weldalio.Sdk.ModuleModel.ISecuritySettable
    {
        new Security Security { get; set; }
    }
}
