/*
 * Builds one WPF row of a stock-warning condition editor from a ConditionItemVm: the constructor
 * calls DataSet, which adds a checkbox and then, by InputKind, either a value text box with
 * optional distance and limit-price labels or a multi-select popup. The checkbox and the text box
 * stay in sync: user edits check or uncheck the row, and checking an empty row fills a default
 * value fetched asynchronously for the current security. RecoverData redraws the labels from the
 * live quote snapshot whenever the row becomes visible, the text changes or the single-value
 * controls are built. FillFromRule and ToInput move the row's state in from a stored rule and out
 * as a ConditionInput. The _needGetDefaultValue flag, cleared by a restored rule or a user entry,
 * keeps OnIsVisibleChanged from writing a default over that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.UI.Presentation;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    /// <summary>
    /// A data-driven condition item: a checkbox plus an optional single-value TextBox
    /// (with a unit label), an optional multi-select popup, an optional distance hint
    /// (for a/b/c/d), and an optional limit-price label (a/b).
    /// Built entirely from a ConditionItemVm.
    /// </summary>
    public class WarnConditionItem : DockPanel
    {
        /// <summary>
        /// InputKind decides which optional controls exist; the ones that do not apply to this row
        /// stay null.
        /// </summary>
        private readonly ConditionItemVm _vm;
        private readonly CheckBox _check;
        private StockWarnConditionTextBox _textBox;
        private StockWarnConditionMultiSelectPopupLabel _multiSelect;
        private TextBlock _distanceLabel;
        private Label _limitLabel;
        /// <summary>
        /// Starts true. It is cleared once a rule is restored or the user types a non-empty value,
        /// so a later visibility change no longer writes a fetched default into the box.
        /// </summary>
        private bool _needGetDefaultValue;

        public WarnConditionItem(ConditionItemVm vm)
        {
            _vm = vm;
            this._check = new CheckBox
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Width = 135,
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            _needGetDefaultValue = true;

            this.LastChildFill = false;
            this.Height = 24.0;
            this.Margin = new Thickness(0.0, 4.0, 0.0, 4.0);
            this.Focusable = true;
            this.VerticalAlignment = VerticalAlignment.Center;

            this._check.SetFontSizeKey("FontSize.Normal");
            // _check must already exist here because DataSet docks it as the first child. The
            // RecoverData call inside BuildSingleValue returns at once, because a freshly built
            // element is not yet visible.
            this.DataSet();

            // Default fetching and the label refresh are put off until the row is actually shown.
            this.IsVisibleChanged += this.OnIsVisibleChanged;
        }

        /// <summary>The underlying checkbox.</summary>
        public CheckBox CheckBox { get { return this._check; } }

        public string Key { get { return this._vm.Key; } }

        /// <summary>Restore this condition from a persisted rule: check it and fill its value.</summary>
        public void FillFromRule(string value)
        {
            // Each InputKind sets the checkbox and clears the flag; a None row gets nothing else.
            this._check.IsChecked = true;
            this._needGetDefaultValue = false;
            if (this._vm.InputKind == ConditionInputKind.SingleValue && this._textBox != null)
            {
                this._textBox.Indexvalue = value;
            }
            else if (this._vm.InputKind == ConditionInputKind.MultiSelect && this._multiSelect != null)
            {
                // Every option whose Tag text equals value is checked. Repeated calls add to the
                // checked set rather than replacing it.
                foreach (var item in this._multiSelect.CheckBoxList)
                {
                    if (item.Tag != null && item.Tag.ToString() == value)
                    {
                        item.IsChecked = true;
                    }
                }
                this._multiSelect.UpdateIndexValueLabelText();
            }
        }

        /// <summary>Capture this condition's current state as a ConditionInput.</summary>
        public ConditionInput ToInput()
        {
            // Checked counts a null IsChecked as false. Value falls back to an empty string when
            // there is no text box, and MultiValues is a copy made with ToList, so later popup
            // changes do not touch the returned input.
            var input = new ConditionInput
            {
                Key = _vm.Key,
                Checked = this._check.IsChecked == true,
                NeedsValue = this._vm.InputKind == ConditionInputKind.SingleValue,
                Value = this._textBox?.Indexvalue ?? string.Empty,
                IsMultiSelect = this._vm.InputKind == ConditionInputKind.MultiSelect,
                MultiValues = this._multiSelect != null ? this._multiSelect.AlreadySetIndexValueList.ToList() : new List<string>(),
                IsLong = string.Equals(this._vm.ValueType, "LONG", StringComparison.OrdinalIgnoreCase),
            };
            return input;
        }

        private void DataSet()
        {
            // Clearing first keeps a second DataSet call from duplicating children, and docking
            // the checkbox first keeps it at the left edge.
            this.Children.Clear();
            this.AddChild(this._check, Dock.Left);

            switch (this._vm.InputKind)
            {
                case ConditionInputKind.SingleValue:
                    this.BuildSingleValue();
                    break;
                case ConditionInputKind.MultiSelect:
                    this.BuildMultiSelect();
                    break;
                case ConditionInputKind.None:
                    break;
            }

            if (!string.IsNullOrEmpty(this._vm.DisplayText))
            {
                // When DisplayText is a resource key, the checkbox content follows that resource;
                // otherwise the literal text is shown.
                if (this._vm.TextIsResourceKey)
                {
                    this._check.SetContentKey(this._vm.DisplayText);
                }
                else
                {
                    this._check.Content = this._vm.DisplayText;
                }
            }

            if (this._vm.InputKind == ConditionInputKind.SingleValue)
            {
                // Checking fills a default only when the box is empty. Unchecking resets
                // DefaultValue but leaves the entered value in place.
                this._check.Checked += async (_, __) => await this.FillDefaultIfEmpty();
                this._check.Unchecked += (_, __) =>
                {
                    if (this._textBox != null)
                    {
                        this._textBox.DefaultValue = string.Empty;
                    }
                };
            }
        }

        private void BuildSingleValue()
        {
            // The unit is looked up as a resource only for resource-key rows with a non-empty
            // unit; otherwise the raw value, possibly null, is passed on.
            string unit = this._vm.TextIsResourceKey && !string.IsNullOrEmpty(this._vm.Unit)
                ? Helpers.TryFindAppStringResource(this._vm.Unit)
                : this._vm.Unit;
            this._textBox = new StockWarnConditionTextBox(unit, this._vm.ValueType)
            {
                Width = 200,
                Height = 24,
                DefaultValue = string.Empty,
            };
            this.AddChild(this._textBox, Dock.Left);

            this._textBox.InputBox.TextChanged += (_, __) => this.OnTextChanged();
            // Focusing the box fills a default only on a checked row, so clicking into an
            // unchecked row leaves it empty.
            this._textBox.InputBox.GotFocus += async (_, __) =>
            {
                if (this._check.IsChecked == true)
                {
                    await this.FillDefaultIfEmpty();
                }
            };
            // Left-docked children line up in the order they are added: checkbox, text box, then
            // the distance hint. The limit label docks right, and because LastChildFill is false
            // it stays at the right edge.
            if (HasDistanceHint(this._vm.Key))
            {
                this._distanceLabel = MakeDistanceLabel();
                this.AddChild(this._distanceLabel, Dock.Left);
            }

            if (this._vm.Key == "a" || this._vm.Key == "b")
            {
                this._limitLabel = MakeLimitLabel(this._vm.Key == "a");
                if (this._limitLabel != null)
                {
                    this.AddChild(this._limitLabel, Dock.Right);
                    this._limitLabel.MouseLeftButtonDown += this.OnLimitLabelClick;
                }
            }

            this.RecoverData();
        }

        private void BuildMultiSelect()
        {
            // A null option list yields an empty popup instead of an exception.
            var options = this._vm.MultiOptions != null ? this._vm.MultiOptions.ToList() : new List<string>();
            this._multiSelect = new StockWarnConditionMultiSelectPopupLabel(options)
            {
                Width = 200,
                Height = 24,
            };
            this._multiSelect.MultiSelectPopupClosed += () =>
            {
                // After the popup closes, the row is checked exactly when at least one value is
                // selected.
                this._check.IsChecked = this._multiSelect.AlreadySetIndexValueList.Count > 0;
            };
            this.AddChild(this._multiSelect, Dock.Left);
        }

        private async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible does any work.
            if (!this.IsVisible)
            {
                return;
            }
            // A default is fetched only for Up and Down rows whose box is empty and whose flag is
            // still set. The row is then unchecked, so a prefilled default does not count as a
            // chosen condition.
            if (this._vm.InputKind == ConditionInputKind.SingleValue &&
                (this._vm.Category == ConditionCategory.Up || this._vm.Category == ConditionCategory.Down) &&
                this._textBox != null &&
                string.IsNullOrEmpty(this._textBox.Indexvalue) &&
                this._needGetDefaultValue)
            {
                var sec = StockWarnModule.Warn.CurrentSecurity;
                this._textBox.Indexvalue = await StockWarnModule.Warn.GetConditionDefaultValueAsync(sec, this._vm.Key);
                this._check.IsChecked = false;
            }
            this.RecoverData();
        }

        private void OnTextChanged()
        {
            // The checkbox is toggled only when the pointer is over the row or the box has focus,
            // so programmatic fills leave the check state alone. Non-empty text checks the row and
            // clears the flag; empty text unchecks it.
            if (this._textBox != null && (this.IsMouseOver || this._textBox.InputBox.IsFocused))
            {
                if (!string.IsNullOrEmpty(this._textBox.Indexvalue))
                {
                    this._check.IsChecked = true;
                    this._needGetDefaultValue = false;
                }
                else
                {
                    this._check.IsChecked = false;
                }
            }
            this.RecoverData();
        }

        /// <summary>Refresh the distance-ratio and limit-price labels against the live quote snapshot.</summary>
        public void RecoverData()
        {
            // A hidden row or a row without a value box has no labels to refresh.
            if (!this.IsVisible ||
                this._vm.InputKind != ConditionInputKind.SingleValue)
            {
                return;
            }
            var sec = StockWarnModule.Warn.CurrentSecurity;
            var snapshot = StockWarnModule.Warn.GetQuoteSnapshot(sec);

            // A missing or unparsable value leaves value at 0, so an empty box still yields a
            // distance hint computed for 0.
            double.TryParse(this._textBox?.Indexvalue, out double value);

            if (this._distanceLabel != null)
            {
                this._distanceLabel.Text = ComposeDistanceHint(this._vm.Key,
                    QuotePresenter.DistanceHint(snapshot, this._vm.Key, value));
            }

            if (this._limitLabel != null)
            {
                // Key "a" selects the upper limit and "b" the lower; the price is formatted with 2
                // decimals.
                bool isUpper = this._vm.Key == "a";
                string price = QuotePresenter.LimitPrice(snapshot, isUpper, 2, IsHongKong(sec));
                string label = Languages.GetCurrentLanguageText(isUpper ? "涨停价：" : "跌停价：", true);
                this._limitLabel.Content = label + price;
            }
        }

        private static string ComposeDistanceHint(string key, string value)
        {
            string valueTemplate;
            bool isPercent = false;
            // For example, key "a" with value "3.2" gives the rise-wave text, then "3.2", then the
            // percentage unit. Keys "c" and "d" add no unit, and any other key returns value
            // unchanged.
            switch (key)
            {
                case "a": valueTemplate = "Warn.WarnTypeTip.RiseWave"; isPercent = true; break;
                case "b": valueTemplate = "Warn.WarnTypeTip.FallWave"; isPercent = true; break;
                case "c": valueTemplate = "Common.SecurityGreaterThan"; break;
                case "d": valueTemplate = "Common.SecurityLessThan"; break;
                default: return value;
            }
            string valueText = Helpers.TryFindAppStringResource(valueTemplate);
            string unit = isPercent ? Helpers.TryFindAppStringResource("Common.Unit.Percentage") : string.Empty;
            return valueText + value + unit;
        }

        private async Task FillDefaultIfEmpty()
        {
            if (this._vm.InputKind != ConditionInputKind.SingleValue || this._textBox == null)
            {
                return;
            }
            // Emptiness is checked again after the await because the user may have typed while the
            // fetch was running; a fetched value never overwrites their input.
            if (!string.IsNullOrEmpty(this._textBox.Indexvalue))
            {
                return;
            }
            var sec = StockWarnModule.Warn.CurrentSecurity;
            string fetched = await StockWarnModule.Warn.GetConditionDefaultValueAsync(sec, this._vm.Key);
            if (string.IsNullOrEmpty(this._textBox.Indexvalue))
            {
                this._textBox.Indexvalue = fetched;
            }
        }

        private void OnLimitLabelClick(object sender, MouseButtonEventArgs e)
        {
            if (this._textBox == null)
            {
                return;
            }
            var sec = StockWarnModule.Warn.CurrentSecurity;
            // Hong Kong securities get no click-to-fill. Otherwise a displayed limit price is
            // copied into the box, unless it is empty or the "--" placeholder.
            if (IsHongKong(sec))
            {
                return;
            }
            var snapshot = StockWarnModule.Warn.GetQuoteSnapshot(sec);
            bool isUpper = this._vm.Key == "a";
            string price = QuotePresenter.LimitPrice(snapshot, isUpper, 2, IsHongKong(sec));
            if (!string.IsNullOrEmpty(price) && price != "--")
            {
                this._textBox.Indexvalue = price;
            }
        }

        // ---- sub-element factories ----

        private static TextBlock MakeDistanceLabel()
        {
            var label = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                MinWidth = 80,
                MaxWidth = 100,
                Margin = new Thickness(8, 0, 0, 0),
                TextWrapping = TextWrapping.NoWrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            label.SetFontSizeKey("FontSize.Smaller");
            label.SetForegroundKey("Brush.C3");
            return label;
        }

        private static Label MakeLimitLabel(bool isUpper)
        {
            var label = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 1, 6, 0),
                BorderThickness = new Thickness(0, 0, 0, 1),
                Cursor = Cursors.Hand,
            };
            label.SetFontSizeKey("FontSize.Smaller");
            string fg = isUpper ? "Brush.DataRise" : "Brush.DataFall";
            label.SetForegroundKey(fg);
            label.SetBorderBrushKey("Brush.Transparent");
            label.MouseEnter += (_, __) => label.SetBorderBrushKey(fg);
            label.MouseLeave += (_, __) => label.SetBorderBrushKey("Brush.Transparent");
            return label;
        }

        private static bool HasDistanceHint(string key)
        {
            // These four keys are the ones ComposeDistanceHint formats.
            return key == "a" || key == "b" || key == "c" || key == "d";
        }

        private static bool IsHongKong(Weldalio.Core.Security sec)
        {
            // Decides both whether the limit price can be clicked and how LimitPrice computes it.
            return sec.Market.IsOneOfHongkong();
        }
    }
}
