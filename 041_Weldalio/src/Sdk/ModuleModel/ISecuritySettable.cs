/*
 * Exposes one settable Security property, named Security.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
    public interface ISecuritySettable
    {
        Security Security { get; set; }
    }
}
