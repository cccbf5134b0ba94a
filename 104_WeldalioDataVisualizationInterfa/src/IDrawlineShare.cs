using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Sharing needs user authorisation; DoUserAuthRequest reports with its result whether
    /// authorisation was granted.
    /// </summary>
    public interface IDrawlineShare
    {
        /// <summary>
        /// 请求用户授权
        /// </summary>
        /// <returns></returns>
        Task<bool> DoUserAuthRequest();

        /// <summary>
        /// 分享能否可用
        /// </summary>
        /// <returns></returns>
        bool IsShareEnabled();

        /// <summary>
        /// 用户授权引导
        /// </summary>
        void DoUserAuthGuide();

        /// <summary>
        /// 打开分享相关网页（分享小程序码、分享连接）
        /// </summary>
        /// <param name="title">传入的数据类型</param>
        /// <param name="data">传入的数据 请求URL json数据（图表小程序码）</param>
        void OpenShareWebDialog(string title,string data, double width = 635.0, double height = 470.0, object param = null);

        /// <summary>
        /// 分享 toast提示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="text"></param>
        /// <param name="targetElement"></param>
        void ShowPrompt(string title,string text, FrameworkElement targetElement);

        /// <summary>
        /// 分享 toast提示
        /// </summary>
        /// <param name="textKey"></param>
        /// <param name="targetElement"></param>
        void ShowPrompt(string textKey, FrameworkElement targetElement);
    }
}
