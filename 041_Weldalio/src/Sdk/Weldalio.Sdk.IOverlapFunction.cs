/*
 * Readable and settable slot for an IOverlapManager overlay handler.
 */
namespace Weldalio.Sdk
{
    public interface IOverlapFunction
    {
        IOverlapManager OverlapHandler { get; set; }
    }
}
