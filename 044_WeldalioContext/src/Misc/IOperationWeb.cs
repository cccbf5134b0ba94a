/*
 * Groups the operation-slot web features: the current user group, which falls back to a default
 * one, an async token fetch, a synchronous token validity check, and a WPF Window built from two
 * titles and an image path.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Context.Misc
{
    public interface IOperationWeb : IWeldalioInterface
    {
        /// <summary>
        /// 当前用户组，如果当前没有取到用户组或者未登录，则取默认的用户组
        /// </summary>
        string CurrentUserGroup { get; }
        void TelnoRexin();
        /// <summary>
        /// 通过hevo获取新的Tokens
        /// </summary>
        Task GetTokenWithNoTokens();
        /// <summary>
        /// 判断Tokens是否存在和有效
        /// </summary>
        void JudgeToken();

        /// <summary>
        /// 运营位展示链接生成窗口
        /// </summary>
        Window MakeQuitWindow(string title, string leftTitle, string imgFullPath);
    }
}
