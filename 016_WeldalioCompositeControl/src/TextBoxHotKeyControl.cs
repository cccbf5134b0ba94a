/*
 * Defines eight subclasses of standard WPF elements: TextBox, Grid, ListBox, ComboBox, DataGrid,
 * WrapPanel, RichTextBox and DockPanel. Each implements IHotKeyboardGlobal with the same three
 * members. HotKeyGlobalHandleDic is built on first read by HotKeyActions.Route, which receives a
 * function returning PreviewKeyDownAction. Every subclass except the TextBox one also points its
 * Style at the base element's style resource.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Interface;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    public class TextBoxHotKeyControl : TextBox, IHotKeyboardGlobal
    {
        /// <summary>
        /// The action that callers set; Route reaches it through the function passed below.
        /// </summary>
        public Action<HotkeyEnum,object,KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// The dictionary is built on first read and kept afterwards. Route gets a function
        /// returning PreviewKeyDownAction rather than its current value, so the property is read
        /// whenever Route's code calls that function. Setting the property replaces the dictionary,
        /// and setting it to null makes the next read rebuild it through Route.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        /// <summary>
        /// KeyDownAction is a plain settable action; nothing in this class calls it.
        /// </summary>
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
    }
    public class GridHotKeyControl : Grid, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public GridHotKeyControl()
        {
            // A subclass misses an implicit style keyed by its base type. This dynamic reference
            // applies the Grid style and follows later changes to that resource.
            this.SetResourceReference(StyleProperty, typeof(Grid));
        }
    }
    public class ListBoxHotKeyControl : ListBox, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public ListBoxHotKeyControl()
        {
            // The same dynamic base-style lookup as above, keyed by ListBox.
            this.SetResourceReference(StyleProperty, typeof(ListBox));
        }
    }
    public class ComboBoxHotKeyControl : ComboBox, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public ComboBoxHotKeyControl()
        {
            // Keyed by ComboBox, for the same reason as the Grid subclass.
            this.SetResourceReference(StyleProperty, typeof(ComboBox));
        }
    }
    public class DataGridHotKeyControl : DataGrid, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public DataGridHotKeyControl()
        {
            // Applies the DataGrid style resource to this subclass.
            this.SetResourceReference(StyleProperty, typeof(DataGrid));
        }
        
    }
    public class WrapPanelHotKeyControl : WrapPanel, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public WrapPanelHotKeyControl()
        {
            // Applies the WrapPanel style resource to this subclass.
            this.SetResourceReference(StyleProperty, typeof(WrapPanel));
        }
    }
    public class RichTextBoxHotKeyControl : RichTextBox, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public RichTextBoxHotKeyControl()
        {
            // Applies the RichTextBox style resource to this subclass.
            this.SetResourceReference(StyleProperty, typeof(RichTextBox));
        }
    }
    public class DockPanelHotKeyControl : DockPanel, IHotKeyboardGlobal
    {
        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }
        public DockPanelHotKeyControl()
        {
            // Applies the DockPanel style resource to this subclass.
            this.SetResourceReference(StyleProperty, typeof(DockPanel));
        }
        
    }
}
