/*
 * Debug command tied to a WeldalioDebugCode; the silent argument of Excute defaults to false.
 */
namespace Weldalio.Sdk
{
    public interface IDebugCommand
    {
        void Excute(bool silent = false);

        WeldalioDebugCode code
        {
            get;
        }
    }
}
