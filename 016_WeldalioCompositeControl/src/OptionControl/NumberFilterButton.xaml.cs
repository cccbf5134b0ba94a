/*
 * Shows the current filter count on a button face and reports it as an int through
 * FilterNumberChanged, with -1 standing for the ALLNUMBER text. Clicking the text area re-sends
 * whatever the face shows. Clicking the icon builds a NumberFilterPopup on first use, wires its
 * two events and opens it below the control. Preset picks return as text through SelectedText and
 * typed numbers return through FilterNumber. _lastSelectedIsFreeNumber records which of the two
 * paths last set the face, so the popup's input box is refilled on reopen only after a typed
 * number.
 */
using Weldalio.Interface;
using Weldalio.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 过滤数量按钮，可选择预设数量、全部合约或输入自定义数量
    /// </summary>
    public partial class NumberFilterButton : UserControl
    {
        #region 依赖属性和属性

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(NumberFilterButton), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// 过滤数量变更的通知
        /// </summary>
        public event Action<int> FilterNumberChanged;

        /// <summary>
        /// 保存最后的选择结果，是否是自输入的数字
        /// </summary>
        private bool _lastSelectedIsFreeNumber = false;

        private string _selectedText;
        public string SelectedText
        {
            get => _selectedText;
            set
            {
                _selectedText = value;
                // An empty value leaves the button face unchanged and only clears the popup's
                // selection, and only if the popup has already been created.
                if (string.IsNullOrEmpty(value))
                {
                    if (_numberFilterPopup != null)
                    {
                        _numberFilterPopup.SelectedText = string.Empty;
                    }
                }
                else
                {
                    ButtonNameTb.Text = value;
                }   
            }
        }

        private int _filterNumber;
        public int FilterNumber
        {
            get => _filterNumber;
            set
            {
                _filterNumber = value;
                // The face text is what TbBorder_MouseUp parses later, so the number set here is
                // what a text click re-sends.
                ButtonNameTb.Text = value.ToString();
            }
        }
        #endregion

        /// <summary>
        /// 选择窗口
        /// </summary>
        private NumberFilterPopup _numberFilterPopup;

        public NumberFilterButton()
        {
            InitializeComponent();
            // With DataContext set to this control, XAML bindings resolve against its own
            // properties.
            DataContext = this;
        }

        private void TbBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Re-reports the value now on the face. "12" sends 12, the ALLNUMBER text sends -1,
            // and any other text sends nothing.
            string showText = ButtonNameTb.Text;
            if (int.TryParse(showText, out int buttonNumber))
            {
                FilterNumberChanged?.Invoke(buttonNumber);
            }
            else
            {
                if (showText == OptionDataFilterBaseCtl.ALLNUMBER)
                {
                    FilterNumberChanged?.Invoke(-1);
                }
            }
            // Syncs the popup's highlight to the face text, but only if the popup exists. The
            // inequality check avoids re-running the popup's setter when nothing changed.
            if (_numberFilterPopup != null)
            {
                if (_numberFilterPopup.SelectedText != showText)
                {
                    _numberFilterPopup.SelectedText = showText;
                }
            }
        }

        /// <summary>
        /// 唤起弹出框
        /// </summary>
        private void IconBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built once and then reused, so its handlers are attached here only and
            // are never subscribed twice.
            if (_numberFilterPopup == null)
            {
                _numberFilterPopup = new NumberFilterPopup();
                _numberFilterPopup.PlacementTarget = this;
                _numberFilterPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                _numberFilterPopup.SelectedText = SelectedText;
                _numberFilterPopup.SelectionChangedEvent += NumberFilterPopup_SelectionChangedEvent;
                _numberFilterPopup.FilterNumberInputEvent += NumberFilterPopup_FilterNumberInputEvent;
                // The popup's FilterNumber setter ignores values of 0 or less in any case.
                if (FilterNumber > -1)
                {
                    _numberFilterPopup.FilterNumber = FilterNumber;
                }    
            }
            // On later opens, the input box is refilled from FilterNumber only when the last
            // choice was typed. After a preset pick, the popup keeps its own state.
            if (_lastSelectedIsFreeNumber)
            {
                if (FilterNumber > -1)
                {
                    _numberFilterPopup.FilterNumber = FilterNumber;
                }
            }
            _numberFilterPopup.IsOpen = true;
        }

        /// <summary>
        /// 选择了新的过滤数量
        /// </summary>
        /// <param name="selection"></param>
        private void NumberFilterPopup_SelectionChangedEvent(string selection)
        {
            // Preset path: clears the typed flag and shows the text through SelectedText. It then
            // maps the text as TbBorder_MouseUp does, except that the all-items entry is matched
            // by its literal text rather than by ALLNUMBER.
            _lastSelectedIsFreeNumber = false;
            SelectedText = selection;
            if (int.TryParse(selection, out int buttonNumber))
            {
                FilterNumberChanged?.Invoke(buttonNumber);
            }
            else
            {
                if (selection == "全部合约")
                {
                    FilterNumberChanged?.Invoke(-1);
                }
            }
        }

        /// <summary>
        /// 输入了新的过滤数量
        /// </summary>
        /// <param name="number"></param>
        private void NumberFilterPopup_FilterNumberInputEvent(int number)
        {
            // Typed path: sets the flag so the next open refills the box, and updates the face
            // through FilterNumber. ConfirmText only raises this with values of 2 or more.
            _lastSelectedIsFreeNumber = true;
            FilterNumber = number;
            FilterNumberChanged?.Invoke(number);
        }
    }
}
