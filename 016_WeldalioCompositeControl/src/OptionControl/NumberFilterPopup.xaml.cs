/*
 * Offers five preset entries and a free-number text box, all bound through DataContext = this.
 * Picking a preset runs SelectionChangedCommand into SelectionChanged, which updates the
 * highlighting, raises SelectionChangedEvent with the text and closes the popup. The preview
 * handlers limit typing to digits and to a short length. TextChanged enables the confirm button
 * only for integers above 1, and Enter or the button runs ConfirmText, which raises
 * FilterNumberInputEvent and closes. The SelectedText setter is shared by both paths: it
 * highlights a matching entry, and otherwise copies the text into the input box.
 */
using Weldalio.Interface;
using Weldalio.Sdk;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Util;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 过滤数量选择窗口
    /// </summary>
    public partial class NumberFilterPopup : Popup
    {
        public ObservableCollection<OptionButtonModel> NumberList { get; set; } = new ObservableCollection<OptionButtonModel>();

        public RelayCommand SelectionChangedCommand { get; set; }

        /// <summary>
        /// 选择改变的通知
        /// </summary>
        public event Action<string> SelectionChangedEvent;

        /// <summary>
        /// 自由输入了被过滤的数量变更通知
        /// </summary>
        public event Action<int> FilterNumberInputEvent;

        private int _filterNumber;
        /// <summary>
        /// 可输入的变更被过滤的数量
        /// </summary>
        public int FilterNumber
        {
            get => _filterNumber;
            set
            {
                // Values of 0 or less, such as the -1 that SelectedText writes to the field, are
                // ignored, so the box keeps its text. The button is enabled after Text is
                // assigned, so this overrides what TextChanged just decided, even for 1.
                if (value > 0)
                {
                    _filterNumber = value; 
                    NumberInputTb.Text = value.ToString();
                    SureBtn.IsEnabled = true;
                }
            }
        }

        private string _selectedText;
        public string SelectedText
        {
            get => _selectedText;
            set
            {
                _selectedText = value;
                bool hasSelect = false;
                // Marks each entry whose DisplayText equals value and clears all the others. A
                // match resets the backing number to -1 without touching the box.
                foreach (var item in NumberList)
                {
                    if (item.DisplayText == value)
                    {
                        item.IsSelected = true;
                        _filterNumber = -1;
                        hasSelect = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
                // Unmatched text other than ALLNUMBER goes into the box. For example, "15" arrives
                // here after ConfirmText.
                if (!hasSelect && value != OptionDataFilterBaseCtl.ALLNUMBER)
                {
                    NumberInputTb.Text = value;
                }
            }
        }

        public NumberFilterPopup()
        {
            InitializeComponent();

            NumberList.Add(new OptionButtonModel()
            {
                DisplayText = "6"
            });
            NumberList.Add(new OptionButtonModel()
            {
                DisplayText = "8"
            });
            NumberList.Add(new OptionButtonModel()
            {
                DisplayText = "10"
            });
            NumberList.Add(new OptionButtonModel()
            {
                DisplayText = "20"
            });
            // The last entry starts selected.
            NumberList.Add(new OptionButtonModel()
            {
                DisplayText = "全部合约",
                IsSelected = true
            });
            
            // The command's action hands its parameter to SelectionChanged.
            this.SelectionChangedCommand = new RelayCommand(null, obj => SelectionChanged(obj));

            DataContext = this;
        }

        private void SelectionChanged(object o)
        {
            // The parameter's text becomes the selection. The highlighting is rewritten before the
            // event reaches the button, which then sets its own SelectedText.
            SelectedText = o.ToString();
            if (SelectedText != null)
            {
                SelectionChangedEvent?.Invoke(SelectedText);
            }
            this.IsOpen = false;
        }

        private void SureBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ConfirmText();
        }

        /// <summary>
        /// 文字改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberInputTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Confirm is enabled only for trimmed text that parses to an int above 1. "2" enables
            // it, while "1", "0" or blank text disable it.
            if (!string.IsNullOrEmpty(NumberInputTb.Text.Trim()))
            {
                if (int.TryParse(NumberInputTb.Text.Trim(), out int result))
                {
                    if (result > 1)
                    {
                        SureBtn.IsEnabled = true;
                        return;
                    }
                }
            }
            SureBtn.IsEnabled = false;
        }

        /// <summary>
        /// 键盘快捷处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberInputTb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space and the listed function keys are swallowed inside the box. Enter confirms only
            // while the button is enabled, and otherwise it is consumed.
            if (e.Key == Key.Space || e.Key == Key.F9 || e.Key == Key.F10 || e.Key == Key.F11 || e.Key == Key.F12 || e.Key == Key.F7 || e.Key == Key.F8)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                if (SureBtn.IsEnabled)
                {
                    ConfirmText();
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void NumberInputTb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsNumberic(e.Text))
            {
                e.Handled = true;
                return;
            }
            // With no text selected, a keystroke is blocked once the box holds two characters, so
            // typing stops at two digits such as "99". Text set from code is not limited.
            if (NumberInputTb.SelectedText.Length < 1 && NumberInputTb.Text.Length > 1)
            {
                e.Handled = true;
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // Reopening reflects any existing box text. Text "1" enables the button here even
            // though TextChanged would not, but ConfirmText still rejects it.
            if (string.IsNullOrEmpty(NumberInputTb.Text))
            {
                SureBtn.IsEnabled = false;
            }
            else
            {
                SureBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// 判断是否是数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsNumberic(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            foreach (char newchar in str)
            {
                if (!Char.IsDigit(newchar)) return false;
            }
            return true;
        }

        private void ConfirmText()
        {
            // Only values above 1 are accepted. For typed "10", _filterNumber becomes 10, and
            // SelectedText then highlights the "10" preset and resets the field to -1. The event
            // still sends 10. Typed "1" or "0" clears the box instead. The popup closes in every
            // case.
            if (int.TryParse(NumberInputTb.Text, out int result))
            {
                if (result > 1)
                {
                    _filterNumber = result;
                    SelectedText = NumberInputTb.Text;
                    //成功了确定
                    FilterNumberInputEvent?.Invoke(result);
                }
                else
                {
                    NumberInputTb.Text = string.Empty;
                }
            }
            this.IsOpen = false;
        }
    }
}
