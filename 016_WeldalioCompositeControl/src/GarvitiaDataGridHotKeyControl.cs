/*
 * A GarvitiaDataGrid that also implements IHotKeyboardGlobal with a hotkey-to-handler table, empty
 * at first.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 行情表格 指令集快捷键
    /// 热键
    /// </summary>
    public class GarvitiaDataGridHotKeyControl : Weldalio.Sdk.Controls.GarvitiaDataGrid, IHotKeyboardGlobal
    {
        /// <summary>
        /// 全局的热键字典，区别于控件内的热键
        /// 通过当前类对象去执行相应的方法
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get; set; } = new Dictionary<HotkeyEnum, Action<object, KeyEventArgs>>();

        public GarvitiaDataGridHotKeyControl() : base()
        {
            // Refers to the implicit DataGrid style by resource key, so the grid picks up the
            // theme's DataGrid look and follows changes to it.
            SetResourceReference(StyleProperty, typeof(DataGrid));
        }
    }
}
