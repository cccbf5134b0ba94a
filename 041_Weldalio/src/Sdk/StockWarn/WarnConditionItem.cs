/*
 * Builds one row of the warn-condition editor from a WarnCondDto: a check box, then, by CondType,
 * a numeric input (1), a multi-select popup label from a JSON string list (4) or nothing (0).
 * Inputs and any limit label go to the owner's DictionaryAdd callback as they are made. Some type
 * 1 rows also get a label recomputed from the typed number and a clickable limit label that copies
 * its value into the input. User edits drive the check box, and becoming visible refreshes the
 * labels through RecoverData and may fill a default value.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using StockWarnConditionMultiSelectPopupLabel = Weldalio.Sdk.StockWarn.UI.StockWarnConditionMultiSelectPopupLabel;

namespace Weldalio.Sdk.StockWarn {
    internal class WarnConditionItem : DockPanel {

        /// <summary>
        /// Set from outside. When true and a ClassId 1, CondType 1 row becomes visible with an
        /// empty input, the input is filled with WarnController's default and the check box is
        /// cleared. A user edit that leaves text resets it to false.
        /// </summary>
        public bool IsNeedGetDefaultValue = false;

        /// <summary>
        /// One condition row: its check box, then the input its kind asks for. The inputs and the
        /// limit label are handed to <paramref name="dictionaryAdd"/> as they are made (with the
        /// local warn type for the local rows).
        /// </summary>
        public WarnConditionItem(WarnCondDto data, ConditionItemDictionaryAddHandler dictionaryAdd, WarnType localWarnType = WarnType.None) {
            this.Data = data;
            this.ConditionId = data.Id;
            this.localWarnType = localWarnType;
            // With a null callback nothing is registered, so the owner cannot find this row's
            // inputs.
            if (dictionaryAdd != null) {
                this.DictionaryAdd += dictionaryAdd;
            }
            this.CheckBox = new CheckBox {
                VerticalContentAlignment = VerticalAlignment.Center,
                Width = 135,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            this.CheckBox.SetFontSizeKey(FontKeys.Normal);
            // The last child added keeps its own width instead of stretching over the free space.
            this.LastChildFill = false;
            this.Height = 24.0;
            this.Margin = new Thickness(0.0, 4.0, 0.0, 4.0);
            this.VerticalAlignment = VerticalAlignment.Center;
            // DataSet needs Data, localWarnType, DictionaryAdd and CheckBox set first, since it
            // adds the check box and registers the inputs.
            this.DataSet();
            this.IsVisibleChanged += StockWarnConditionItem_IsVisibleChanged;
        }

        private readonly WarnType localWarnType;
        private int ConditionId { get; set; }
        /// <summary>
        /// Refreshes the labels of a CondType 1 row from WarnController. The limit label is
        /// reloaded, and the price or percent label is recomputed only when the input parses as a
        /// double, so empty or invalid text keeps the label's last value. Hidden rows are skipped;
        /// the visibility handler calls this again once the row is shown.
        /// </summary>
        public void RecoverData() {
            if (!this.IsVisible) {
                return;
            }

            if (this.Data.CondType == 1) {
                if (limitPriceLabel != null) {
                    limitPriceLabel.Content = WarnController.Instance.GetLimitLabelValue(this.localWarnType, this.Data.Id);
                }

                if (priceOrRisePencentLabel != null && double.TryParse(this.textBox.InputBox.Text, out var number)) {
                    priceOrRisePencentLabel.Text = WarnController.Instance.GetPriceOrRisePencentLabelValue(this.localWarnType, this.Data.Id, number);
                }
            }
        }

        private void StockWarnConditionItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var conditionItem = sender as WarnConditionItem;
            if (this.IsVisible && conditionItem != null) {
                if (conditionItem.Data.ClassId == 1) {
                    if (conditionItem.Data.CondType == 1 && string.IsNullOrEmpty(conditionItem.textBox.InputBox.Text)) {
                        if (this.IsNeedGetDefaultValue) {
                            // Setting Text raises InputBox_TextChanged, which may tick the box;
                            // unchecking right after keeps the filled default from counting as a
                            // chosen condition.
                            this.textBox.InputBox.Text = WarnController.Instance.GetDefaultValue(this.Data.Id);
                            conditionItem.CheckBox.IsChecked = false;
                        }
                    }
                }
            }

            if (this.IsVisible) {
                RecoverData();
            }
        }

        public delegate void ConditionItemDictionaryAddHandler(int id, object obj, WarnType localWarnType = WarnType.None);
        private event ConditionItemDictionaryAddHandler DictionaryAdd;

        private StockWarnConditionTextBox textBox;
        private Label limitPriceLabel;
        private TextBlock priceOrRisePencentLabel;

        /// <summary>
        /// Clears and rebuilds the row. The check box is added first so it docks leftmost, because
        /// a DockPanel child docks left by default.
        /// </summary>
        private void DataSet() {
            Children.Clear();
            this.AddChild(this.CheckBox);

            switch (this.Data.CondType) {
                case 1:
                    this.textBox = new StockWarnConditionTextBox(this.Data.CondUnit) {
                        DefaultValue = string.Empty,
                        Width = 200,
                        Height = 24,
                        CondValueType = this.Data.CondValueType
                    };

                    // First of two TextChanged handlers; this one keeps the check box in step with
                    // user typing.
                    this.textBox.InputBox.TextChanged += InputBox_TextChanged;

                    this.AddChild(this.textBox);

                    // 预警条件是类型的不需要显示默认值
                    if (this.Data.ClassId != 1 && this.Data.ClassId != 0) {
                        this.textBox.GotFocus += ShowDefaultValue;
                    }

                    // The percent label appears for GJSZ, GJXD, RZF, RDF or ids 1 to 4, and the
                    // limit label only for GJSZ, GJXD or ids 1 and 2. For example, an id 3 row
                    // with WarnType.None gets the percent label but no limit label.
                    if ((this.localWarnType == WarnType.GJSZ) || (this.localWarnType == WarnType.GJXD) || (this.localWarnType == WarnType.RZF) || (this.localWarnType == WarnType.RDF) || this.Data.Id == 1 || this.Data.Id == 2 || this.Data.Id == 3 || this.Data.Id == 4) {
                        this.priceOrRisePencentLabel = MakePriceOrRisePencentLabel();
                        if (this.priceOrRisePencentLabel != null) {
                            this.AddChild(this.priceOrRisePencentLabel);
                            this.textBox.InputBox.TextChanged += PriceInputBox_TextChanged;
                        }

                        if (this.localWarnType == WarnType.GJSZ || this.localWarnType == WarnType.GJXD || this.Data.Id == 1 || this.Data.Id == 2) {
                            this.limitPriceLabel = AddLimitPriceLabel(this.localWarnType, this.Data.Id);
                            if (this.limitPriceLabel != null) {
                                this.AddChild(this.limitPriceLabel, Dock.Right);
                                // The limit label goes in under the same id as the text box
                                // registered just below, so the owner receives two entries for
                                // this id.
                                DictionaryAdd?.Invoke(this.Data.Id, this.limitPriceLabel, this.localWarnType);

                                this.limitPriceLabel.MouseLeftButtonDown += Label_MouseLeftButtonDown;
                            }
                        }
                    }
                    DictionaryAdd?.Invoke(this.Data.Id, this.textBox, this.localWarnType);

                    // Clicking an empty box fills in WarnController's default. Because the pointer
                    // is over the row, InputBox_TextChanged then ticks the check box.
                    this.textBox.InputBox.PreviewMouseDownOrUp += () => {
                        // 点击输入框时如果为空就会出现默认值
                        if (string.IsNullOrEmpty(this.textBox.InputBox.Text)) {
                            this.textBox.InputBox.Text = WarnController.Instance.GetDefaultValue(this.Data.Id);
                        }
                    };

                    // LONG values take whole numbers: no decimal places and a step of 1, so the up
                    // arrow moves 5 to 6.
                    if (this.textBox.CondValueType == "LONG") {
                        (this.textBox.InputBox as Weldalio.UI.Controls.WeldalioNumberTextBox).DecimalPlaces = 0;
                        this.textBox.InputBox.Increment = (decimal)1;
                    }

                    break;
                case 4:
                    // Without CondMultiInput the row keeps only its check box. Otherwise the text
                    // must be a JSON array of strings, such as ["a","b"].
                    if (this.Data.CondMultiInput == null) {
                        break;
                    }
                    var jsonDataArray = JsonConvert.DeserializeObject<List<string>>(this.Data.CondMultiInput);
                    var multiselectLabel = new StockWarnConditionMultiSelectPopupLabel(jsonDataArray) {
                        Width = 200,
                        Height = 24
                    };
                    // When the popup closes, the check box follows the selection: ticked when at
                    // least one option is set, unticked when none is.
                    multiselectLabel.MultiSelectPopupClosed += () => {
                        var setCount = multiselectLabel.AlreadySetIndexValueList.Count;
                        if (setCount < 0) {
                            return;
                        }

                        this.CheckBox.IsChecked = setCount != 0;
                    };
                    this.AddChild(multiselectLabel);
                    this.DictionaryAdd?.Invoke(this.Data.Id, multiselectLabel);
                    break;
                case 0:
                    break;
                default:
                    // Unknown kinds are logged, and the row shows only its check box.
                    Logger.Prompt("pc云预警未知的预警条件类别", true);
                    break;
            }

            // Without CondText the check box has no caption, and none of the Checked or Unchecked
            // handlers below are attached.
            if (this.Data.CondText != null && !string.IsNullOrEmpty(this.Data.CondText)) {
                this.CheckBox.Content = Languages.GetCurrentLanguageText(this.Data.CondText, false, false);
                // An action is sent only when the check is made with the pointer over the box, so
                // ticks set by code (typing, the popup, defaults) are not reported. Ids 1 to 6
                // each send their own code, and other ids send nothing.
                this.CheckBox.Checked += (sender, e) => {
                    if (this.CheckBox.IsMouseOver) {
                        switch (this.Data.Id) {
                            case 1:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_PriceUpTo, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.股价上涨到" });
                                break;
                            case 2:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_PriceDownTo, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.股价下跌到" });
                                break;
                            case 3:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_DayUpRangeUp, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.日涨幅超" });
                                break;
                            case 4:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_DayDownRangeUp, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.日跌幅超" });
                                break;
                            case 5:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_5mUpRangeUp, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.5分钟涨幅超" });
                                break;
                            case 6:
                                WeldalioBratenor.Current.SendActionNew((int)WeldalioBratenorCode.Cyext_Stock_New_WarnType_5mDownRangeUp, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "股票预警", "新建预警", "云股价提醒.5分钟跌幅超" });
                                break;
                        }
                    }
                };
                // For CondType 1 rows whose ClassId is neither 0 nor 1, ticking loads a default
                // hint into the input and unticking clears it.
                if (this.Data.CondType == 1 && this.Data.ClassId != 1 && this.Data.ClassId != 0) {
                    this.CheckBox.Checked += ShowDefaultValue;
                    this.CheckBox.Unchecked += HideDefaultValue;
                }
            }
        }

        /// <summary>
        /// Acts only while the row is hovered or its input is focused, so text set by code at other
        /// times leaves the check box alone. Non-empty text ticks the box and clears
        /// IsNeedGetDefaultValue; empty text unticks it.
        /// </summary>
        private void InputBox_TextChanged(object sender, TextChangedEventArgs e) {
            if (this.IsMouseOver || this.textBox.InputBox.IsFocused) {
                if (this.textBox.InputBox.Text.Length > 0) {
                    this.CheckBox.IsChecked = true;
                    this.IsNeedGetDefaultValue = false;
                }
                else {
                    this.CheckBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Copies the limit value into the input, which then updates the percent label and ticks
        /// the check box. Nothing is copied when the value is empty or "--", or when the security's
        /// market passes IsOneOfHongkong.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var limitValue = WarnController.Instance.GetLimitValue(this.localWarnType, this.Data.Id);
            if (!string.IsNullOrEmpty(limitValue) && limitValue != "--") {
                // A股区分复权
                if (!WarnController.Instance.Security.Market.IsOneOfHongkong()) {
                    this.textBox.InputBox.Text = limitValue;
                }
            }
        }

        private WarnCondDto Data { get; set; }

        public CheckBox CheckBox { get; private set; }

        private void HideDefaultValue(object sender, RoutedEventArgs e) {
            this.textBox.DefaultValue = string.Empty;
        }

        /// <summary>
        /// An async void handler for both GotFocus and Checked. It fetches the default for the
        /// current security and this id, then shows it as the input's DefaultValue once it arrives.
        /// </summary>
        private async void ShowDefaultValue(object sender, RoutedEventArgs e) {
            var value = await CloudWarnController.Instance.GetDefaultValue(WarnController.Instance.Security, this.Data.Id.ToString());
            this.textBox.DefaultValue = value;
        }

        /// <summary>
        /// Builds the clickable limit label, coloured by direction: the rise brush for GJSZ or id
        /// 1, the fall brush for GJXD or id 2, and null for anything else so the caller adds
        /// nothing. Content is loaded here only for WarnType.None; typed rows get it from
        /// RecoverData.
        /// </summary>
        private Label AddLimitPriceLabel(WarnType type = WarnType.None, int id = 0) {
            Label limitPriceLabel = new Label {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 1, 6, 0)
            };
            limitPriceLabel.SetFontSizeKey(FontKeys.Smaller);

            // The one-pixel bottom border acts as an underline: its brush is set on hover and made
            // transparent on leave.
            limitPriceLabel.BorderThickness = new Thickness(0, 0, 0, 1);
            limitPriceLabel.Cursor = Cursors.Hand;

            if (type == WarnType.None) {
                limitPriceLabel.Content = WarnController.Instance.GetLimitLabelValue(type, id);
            }

            if ((type == WarnType.GJSZ) || (id == 1)) {
                limitPriceLabel.SetForegroundKey(BrushKeys.DataRise);
            }
            else if ((type == WarnType.GJXD) || (id == 2)) {
                limitPriceLabel.SetForegroundKey(BrushKeys.DataFall);
            }
            else {
                return null;
            }

            limitPriceLabel.MouseEnter += (sender, e) => {
                if ((type == WarnType.GJSZ) || (id == 1)) {
                    limitPriceLabel.SetBorderBrushKey(BrushKeys.DataRise);
                }
                else if ((type == WarnType.GJXD) || (id == 2)) {
                    limitPriceLabel.SetBorderBrushKey(BrushKeys.DataFall);
                }
            };

            limitPriceLabel.MouseLeave += (sender, e) => {
                limitPriceLabel.SetBorderBrushKey(BrushKeys.Transparent);
            };

            return limitPriceLabel;
        }

        /// <summary>
        /// Never returns null. The label is 80 to 100 pixels wide and wraps, then trims with an
        /// ellipsis.
        /// </summary>
        private TextBlock MakePriceOrRisePencentLabel() {
            TextBlock returnLabel = new TextBlock();
            returnLabel.VerticalAlignment = VerticalAlignment.Center;
            returnLabel.MinWidth = 80;
            returnLabel.MaxWidth = 100;
            returnLabel.Margin = new Thickness(8, 0, 0, 0);
            returnLabel.TextWrapping = TextWrapping.WrapWithOverflow;
            returnLabel.TextTrimming = TextTrimming.CharacterEllipsis;
            returnLabel.SetFontSizeKey(FontKeys.Smaller);
            returnLabel.SetForegroundKey(BrushKeys.C3);
            return returnLabel;
        }

        /// <summary>
        /// Second TextChanged handler. Text that does not parse, including an emptied box, leaves
        /// the previous label text in place.
        /// </summary>
        private void PriceInputBox_TextChanged(object sender, TextChangedEventArgs e) {
            if (double.TryParse((sender as WeldalioNumericUpDownTextBox)?.Text, out var number)) {
                priceOrRisePencentLabel.Text = WarnController.Instance.GetPriceOrRisePencentLabelValue(this.localWarnType, this.Data.Id, number);
            }
        }
    }
}
