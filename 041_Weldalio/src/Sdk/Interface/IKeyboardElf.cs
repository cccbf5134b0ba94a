using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Interface
{
    //精灵内核逻辑主接口
    public interface IKeyboardElf
    {
        /// <summary>
        /// Binds the keyboard assistant to the window that receives its input.
        /// </summary>
        void BindToWindow(WeldalioWindow window);
        /// <summary>
        /// Starts loading the assistant's search data.
        /// </summary>
        void StartDataInit();
    }
}
