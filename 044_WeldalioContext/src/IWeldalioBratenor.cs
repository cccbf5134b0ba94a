/*
 * Sends Bratenor action and show events by id with action names. It also registers a global status
 * source as an enumerator factory with status names, and holds an immediate-send flag.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    /// <summary>
    /// 为什么没统一将cbas相关的类放到这样的文件下，而是每个类单独一个文件，是因为我们需要引用dll。而且这里只是声明，必要性不大
    /// 你我都是坚守设计原则的人，如果你认为这样做有问题，请指出，我们可以进一步改进
    /// </summary>
    public interface IWeldalioBratenor: IWeldalioInterface
    {
        bool IsSendRightNow { get; set; }

        void SendActionNew(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, params string[] action_name);

        void SendShow(int id, params string[] action_name);
        void RegisterGlobalStatus(System.Func<System.Collections.Generic.IEnumerator<string>> func, List<string> statusNameList);
    }
}
