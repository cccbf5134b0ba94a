/*
 * Contract for recording tracked user events; callers reach an implementation through
 * ToolSet.Current.BratenorControl once it is assigned.
 */
using Weldalio.Util.Bratenor;

namespace Weldalio.Util
{
    /// <summary>
    /// 学习回路控制
    /// </summary>
    public interface IBratenorControl
    {
        void AddAction(int id, BratenorInputDevice device, BratenorUserInput userInput, BratenorBuryingType buryingType, params string[] action_name);
        void AddShowAction(int id, params string[] action_name);
    }
}
