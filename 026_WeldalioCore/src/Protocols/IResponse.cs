/*
 * Minimal response contract: an instance ID that can be read and assigned.
 */
namespace Weldalio.Core.Protocols
{
    public interface IResponse
    {
        int InstanceID { get; set; }
    }
}
