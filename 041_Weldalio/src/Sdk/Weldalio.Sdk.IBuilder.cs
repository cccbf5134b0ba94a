/*
 * Single-method contract exposing a parameterless Build step.
 */
namespace Weldalio.Sdk
{
    public interface IBuilder
    {
        void Build();
    }
}
