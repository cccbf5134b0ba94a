/*
 * Holds one hotkey row for a settings screen as a bindable model, plus a nested style object for
 * its explanation text. Most setters store the new value and raise PropertyChanged only when it
 * differs from the old one, so bound views refresh only on real changes. HotKeyValue is the
 * exception: it always notifies, and it also drives two other properties, RealHotKey and, for the
 * two wheel directions, SelectedIndex. ExplainStyle carries the explanation text and two brushes,
 * and each HotKeyModel starts with its own ExplainStyle instance.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;

namespace Weldalio.CompositeControl.SystemSetting
{
    /// <summary>
    /// 热键模型
    /// </summary>
    public class HotKeyModel : INotifyPropertyChanged
    {
        private string description;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                // Strings compare by value here, so assigning equal text raises no notification.
                if (description != value)
                {
                    description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        private HotkeyEnum hotkey;
        /// <summary>
        /// 热键
        /// </summary>
        public HotkeyEnum Hotkey
        {
            get { return hotkey; }
            set
            {
                if (hotkey != value)
                {
                    hotkey = value;
                    this.OnPropertyChanged("Hotkey");
                }
            }
        }
        private string hotKeyValue;
        /// <summary>
        /// 热键值
        /// </summary>
        public string HotKeyValue
        {
            get { return hotKeyValue; }
            set
            {
                // This setter has no equality check, so assigning the same text again still
                // re-derives RealHotKey and raises a notification.
                hotKeyValue = value;
                // RealHotKey calls Contains on the value, so value must not be null. RealHotKey
                // raises no change event of its own.
                RealHotKey = value;
                // Matches the text against the descriptions of the two WheelOperation values and
                // maps 向上 to index 0 and 向下 to index 1. Any other text leaves SelectedIndex as it
                // was rather than clearing it.
                if (value == WheelOperation.向上.GetDescription())
                {
                    SelectedIndex = 0;
                }
                else if(value == WheelOperation.向下.GetDescription())
                {
                    SelectedIndex = 1;
                }
                this.OnPropertyChanged("HotKeyValue");
            }
        }

        private string realHotKey;
        /// <summary>
        /// 真实热键值
        /// </summary>
        public string RealHotKey
        {
            get { return realHotKey; }
            set
            {
                // Text containing "(" is reduced to the part inside it. For example, "Ctrl(A)"
                // becomes "Ctrl@A)", then "Ctrl@A", and segment 1 of the split on "@" gives "A".
                if (value.Contains("("))
                {
                    // Segment 1 is taken, so an "@" already present before the "(" shifts the
                    // result: "a@b(c)" gives "b". Text after ")" is kept, so "X(Y)Z" gives "YZ".
                    realHotKey = value.Replace("(", "@").Replace(")", "").Split('@')[1];
                }
                else
                {
                    // Text without "(" is stored unchanged.
                    realHotKey = value;
                }
            }
        }
        private KeyTypeEnum keyType;
        /// <summary>
        /// 按键类型
        /// </summary>
        public KeyTypeEnum KeyType
        {
            get { return keyType; }
            set
            {
                if (keyType != value)
                {
                    keyType = value;
                    this.OnPropertyChanged("KeyType");
                }
            }
        }
        private bool isTextBox;
        /// <summary>
        /// 是否为文本框形式展示
        /// </summary>
        public bool IsTextBox
        {
            get { return isTextBox; }
            set
            {
                if (isTextBox != value)
                {
                    isTextBox = value;
                    this.OnPropertyChanged("IsTextBox");
                }
            }
        }
        private bool isUserControlEnable;
        /// <summary>
        /// 控件是否可用
        /// </summary>
        public bool IsUserControlEnable
        {
            get { return isUserControlEnable; }
            set
            {
                if (isUserControlEnable != value)
                {
                    isUserControlEnable = value;
                    this.OnPropertyChanged("IsUserControlEnable");
                }
            }
        }
        private bool isSystemHotKey;
        /// <summary>
        /// 是否为系统热键
        /// </summary>
        public bool IsSystemHotKey
        {
            get { return isSystemHotKey; }
            set
            {
                if (isSystemHotKey != value)
                {
                    isSystemHotKey = value;
                    this.OnPropertyChanged("IsSystemHotKey");
                }
            }
        }
        /// <summary>
        /// Starts as a fresh instance so bindings to Explain's text and brushes have a target
        /// without any setup call.
        /// </summary>
        private ExplainStyle explain = new ExplainStyle();
        /// <summary>
        /// 解释文本
        /// </summary>
        public ExplainStyle Explain
        {
            get { return explain; }
            set
            {
                // ExplainStyle does not override equality, so this compares references. Replacing
                // the instance notifies, while changes inside it notify through its own event.
                if (explain != value)
                {
                    explain = value;
                    this.OnPropertyChanged("Explain");
                }
            }
        }
        /// <summary>
        /// Null means nothing is selected. Within this class it becomes 0 or 1 only through
        /// HotKeyValue.
        /// </summary>
        private int? selectedIndex;
        /// <summary>
        /// 下拉菜单下标
        /// </summary>
        public int? SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    this.OnPropertyChanged("SelectedIndex");
                }
            }
        }
        private bool isHotKeyEnable;
        /// <summary>
        /// 热键是否可用
        /// </summary>
        public bool IsHotKeyEnable
        {
            get { return isHotKeyEnable; }
            set
            {
                if (isHotKeyEnable != value)
                {
                    isHotKeyEnable = value;
                    this.OnPropertyChanged("IsHotKeyEnable");
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    /// <summary>
    /// 解释说明样式
    /// </summary>
    public class ExplainStyle : INotifyPropertyChanged
    {        
        private string explainText;
        /// <summary>
        /// 解释文本
        /// </summary>
        public string ExplainText
        {
            get { return explainText; }
            set
            {
                if (explainText != value)
                {
                    explainText = value;
                    this.OnPropertyChanged("ExplainText");
                }
            }
        }
        /// <summary>
        /// Looked up from the theme when each instance is constructed, so a later theme change does
        /// not alter brushes already stored here.
        /// </summary>
        private Brush explainTextBrush = Theme.Brushes[BrushKeys.C2];
        /// <summary>
        /// 解释文字高亮显示
        /// </summary>
        public Brush ExplainTextBrush
        {
            get { return explainTextBrush; }
            set
            {
                // Brushes compare by reference, so a different brush object with the same color
                // still counts as a change and raises a notification.
                if (explainTextBrush != value)
                {
                    explainTextBrush = value;
                    this.OnPropertyChanged("ExplainTextBrush");
                }
            }
        }
        private Brush explainTextBoxBorderBrush = Theme.Brushes[BrushKeys.L2];
        /// <summary>
        /// 解释文字之外的区域高亮显示
        /// </summary>
        public Brush ExplainTextBoxBorderBrush
        {
            get { return explainTextBoxBorderBrush; }
            set
            {
                if (explainTextBoxBorderBrush != value)
                {
                    explainTextBoxBorderBrush = value;
                    this.OnPropertyChanged("ExplainTextBoxBorderBrush");
                }
            }
        }        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same local-copy pattern as HotKeyModel's notifier, with a separate event for this
        /// object's own properties.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
