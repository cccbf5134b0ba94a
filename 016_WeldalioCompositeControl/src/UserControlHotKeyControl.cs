using Flight.Base;
using Weldalio.Interface;
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{

    /// <summary>
    /// 统一管理父容器类的快捷键操作&提供接入点
    /// </summary>
    public class UserControlHotKeyControl : UserControl, IHotKeyboardGlobal
    {
        /// <summary>
        /// Follows the theme's implicit UserControl style through a resource reference, so theme
        /// changes are picked up.
        /// </summary>
        public UserControlHotKeyControl()
        {
            this.SetResourceReference(StyleProperty, typeof(UserControl));
        }
        #region HotKeyboardGlobal

        /// <summary>
        /// Hooks set by the derived control for global hotkey handling; both may stay null.
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        #endregion
    }
}
