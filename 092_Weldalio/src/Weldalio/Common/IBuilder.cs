/*
 * Declares one parameterless Build operation for implementing types.
 */
namespace Weldalio.Common
{
    public interface IBuilder
    {
        void Build();
    }
}
