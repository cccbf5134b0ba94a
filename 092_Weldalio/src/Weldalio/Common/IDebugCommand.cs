/*
 * Debug command codes, Str being -1 and the rest 1 to 5, and commands that run, optionally
 * silently.
 */
namespace Weldalio.Common
{
    public enum WeldalioDebugCode
    {
        Str = -1,
        TimeIndex=1,
        SessionState=2,
        OpenMonitor=3,
        PassPort=4,
        TestWebWindow=5,//测试WebWindow脚注

    }

    public interface IDebugCommand
    {
        void Excute(bool silent=false);
        WeldalioDebugCode code { get; }
    }

   
}
