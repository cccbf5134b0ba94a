/*
 * Edits a FilterSpecialStockMode object through five checkboxes and a numeric day box. UpdateUI
 * copies the mode's flags and day count into the controls. OK writes the controls back into the
 * same object and passes it to the OkClick callback. Cancel reloads the controls from the
 * unchanged object, which discards the edits. Both buttons first close the window that hosts the
 * control.
 */
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    public class FilterSpecialStocksControl : Border
    {
        private readonly Grid _mainGrid;
        private readonly CheckBox _startBlock;
        private readonly CheckBox _scienceAndTechnologyBlock;
        private readonly CheckBox _middleAndSmallBlock;
        private readonly CheckBox _stBlock;
        private readonly CheckBox _newBlock;
        private readonly Label forwardLabel;
        private readonly WeldalioNumericUpDownTextBox _newBlockTextBox;
        private readonly Label afterLabel;
        private readonly Button _okButton;
        private readonly Button _cancelButton;

        /// <summary>
        /// The object being edited. Only a non-null argument to UpdateUI replaces it; otherwise
        /// UIToMode changes it in place, so a caller holding the instance it passed in sees the OK
        /// results.
        /// </summary>
        public FilterSpecialStockMode FilterSpecialStockMode { get; private set; }


        /// <summary>
        /// 点击确定按钮的回调
        /// </summary>
        public Action<FilterSpecialStockMode> OkClick { get; set; }


        /// <summary>
        /// Each checkbox shows one FilterBlock flag through HasFlag. For example, filterBlock =
        /// StartBlock | StBlock ticks only those two boxes. Passing null redisplays the mode
        /// already stored.
        /// </summary>
        public void UpdateUI(FilterSpecialStockMode data)
        {
            if (data != null)
            {
                FilterSpecialStockMode = data;
            }
            _startBlock.IsChecked = FilterSpecialStockMode.filterBlock.HasFlag(FilterBlock.StartBlock);
            _scienceAndTechnologyBlock.IsChecked = FilterSpecialStockMode.filterBlock.HasFlag(FilterBlock.ScienceAndTechnologyBlock);
            _middleAndSmallBlock.IsChecked = FilterSpecialStockMode.filterBlock.HasFlag(FilterBlock.MiddleAndSmallBlock);
            _stBlock.IsChecked = FilterSpecialStockMode.filterBlock.HasFlag(FilterBlock.StBlock);
            _newBlock.IsChecked = FilterSpecialStockMode.filterBlock.HasFlag(FilterBlock.NewBlock);
            _newBlockTextBox.Value = FilterSpecialStockMode.listedDays;
            // IsChecked was just set from a bool, so reading .Value here cannot find null. The day
            // box is enabled only while the new-listing flag is set.
            _newBlockTextBox.IsEnabled = _newBlock.IsChecked.Value;
        }

        /// <summary>
        /// Reloading after the close puts the controls back to the stored mode, so unsaved ticks
        /// are gone when the window is next shown.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioWindow.GetParentWindow(this)?.Close();
            UpdateUI(FilterSpecialStockMode);
        }

        /// <summary>
        /// The order matters. UIToMode stores the edits, UpdateUI then shows what was actually
        /// stored (for example, an unparsable day count appears as 1), and only then does OkClick
        /// receive the updated mode.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            WeldalioWindow.GetParentWindow(this)?.Close();
            UIToMode();
            UpdateUI(FilterSpecialStockMode);
            OkClick?.Invoke(FilterSpecialStockMode);
        }


        /// <summary>
        /// Rebuilds the mode from scratch: ClearData resets it, then each ticked box ORs in its
        /// flag, so an unticked box leaves its flag cleared. GetValueOrDefault treats an
        /// indeterminate (null) box as unticked.
        /// </summary>
        private void UIToMode()
        {
            FilterSpecialStockMode.ClearData();
            if (_startBlock.IsChecked.GetValueOrDefault())
                FilterSpecialStockMode.filterBlock = FilterSpecialStockMode.filterBlock | FilterBlock.StartBlock;
            if (_scienceAndTechnologyBlock.IsChecked.GetValueOrDefault())
                FilterSpecialStockMode.filterBlock = FilterSpecialStockMode.filterBlock | FilterBlock.ScienceAndTechnologyBlock;
            if (_middleAndSmallBlock.IsChecked.GetValueOrDefault())
                FilterSpecialStockMode.filterBlock = FilterSpecialStockMode.filterBlock | FilterBlock.MiddleAndSmallBlock;
            if (_stBlock.IsChecked.GetValueOrDefault())
                FilterSpecialStockMode.filterBlock = FilterSpecialStockMode.filterBlock | FilterBlock.StBlock;
            if (_newBlock.IsChecked.GetValueOrDefault())
                FilterSpecialStockMode.filterBlock = FilterSpecialStockMode.filterBlock | FilterBlock.NewBlock;

            int listedDay = 0;
            // The value is read back through its string form. If that string is not a whole
            // number, int.TryParse fails and listedDays becomes 1, whatever the box showed. A
            // value that prints as "3" gives 3.
            bool result = int.TryParse(_newBlockTextBox.Value.ToString(), out listedDay);
            FilterSpecialStockMode.listedDays = (result ? listedDay : 1);
        }

        /// <summary>
        /// The Checked and Unchecked handlers keep the day box in step with user clicks, while
        /// UpdateUI does the same for loaded data.
        /// </summary>
        private void _newBlock_Checked(object sender, RoutedEventArgs e)
        {
            _newBlockTextBox.IsEnabled = true;
        }

        private void _newBlock_Unchecked(object sender, RoutedEventArgs e)
        {
            _newBlockTextBox.IsEnabled = false;
        }
    }
}
