/*
 * Builds the WPF parameter-setting panels for several watch-assist kinds. Each Make method creates
 * a fresh vertical StackPanel with a title and a wrapped explanation. Most panels then add a
 * "参数设置" header and one or two horizontal rows of inputs. Every input is bound two-way, by
 * property name, to the single `source` object passed in, so that object carries the values the
 * user edits. Several count boxes share TextBox_LostFocus, which resets invalid entries to 5 and
 * writes that back through the binding. The class keeps no state beyond two constants, so the
 * methods can be called in any order and as often as needed.
 */
using FutureWatchAssistKey = Weldalio.CompositeControl.WatchAssist.WatchAssistKey;
using Weldalio.CompositeControl;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NumberTextBoxSpin = Weldalio.CompositeControl.NumberTextBoxSpin;

namespace Weldalio.Widgets.FuturesWatchAssist.FuturesWatchAssistParameterModel
{
    /// <summary>
    /// Stateless panel factory: each call returns a new control tree that the caller owns and
    /// places. Nothing built here is cached or reused, so calling a method twice yields two
    /// independent panels bound to whatever sources were passed.
    /// </summary>
    public class FuturesWatchAssistModelCommonClass
    {
        /// <summary>
        /// Lower bound for the hand count in the big-buy/big-sell panel. It sets the spin box Min
        /// and is interpolated into the hint label, so "手(手数须大于等于5)" follows this value
        /// automatically. The literal "5" used as the reset value in TextBox_LostFocus is separate
        /// and does not change with it.
        /// </summary>
        private const int MINHANDVALUE = 5;
        /// <summary>
        /// Upper bound passed, together with MINHANDVALUE, as the first two arguments when the
        /// hand-count NumberTextBoxSpin is constructed.
        /// </summary>
        private const int MAXHANDVALUE = 999999999;
        /// <summary>
        /// 产生 买卖大单 参数设置状态
        /// </summary>
        public StackPanel MakeBigBuyBigSellModelStackPanel(string titleText, string explainText, object source, string radioGroupName)
        {
            // The root panel keeps StackPanel's default vertical orientation, so the children
            // added at the end stack top to bottom in the order they are added. The caller
            // supplies titleText and explainText; `source` must expose HandRadio, HandVolumn,
            // MultipleRadio and MultipleVolumn for the bindings to resolve. A missing property
            // gives a WPF binding error, not an exception.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            // Foreground comes from the BrushKeys.C2 resource key through the extension rather
            // than from a fixed brush. Every styled TextBlock in this class uses the same key.
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            // A fixed width of 385 with wrapping lets long explanation text break into several
            // 20-unit lines instead of widening the panel.
            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            // Section header text is fixed. Only the title and explanation vary between callers.
            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            // First parameter row, laid out horizontally as label, radio, spin box, unit hint, 18
            // units below the header.
            StackPanel stackPanelOneRadio = new StackPanel()
            {
                Margin = new Thickness(0, 18, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            TextBlock textBlockOneRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 13,
                Text = "成交手数",
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadio, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadio);

            // Both radios in this panel take radioGroupName as their GroupName, so WPF treats them
            // as mutually exclusive. Panels that are displayed together need different group
            // names, or their radios will clear each other.
            RadioButton radioButtonOneRadio = new RadioButton()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                GroupName = radioGroupName,
                Margin = new Thickness(5, 0, 0, 0),
                Content = "大于",
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontSize = 13
            };
            // IsChecked writes to HandRadio as soon as it changes. When the other radio in the
            // group is checked, WPF unchecks this one, and that false value is written back
            // through the binding as well.
            radioButtonOneRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandRadio"),
            });
            stackPanelOneRadio.Children.Add(radioButtonOneRadio);

            // Spin box for the hand count, built with MAXHANDVALUE and MINHANDVALUE and also given
            // Min = MINHANDVALUE.
            NumberTextBoxSpin numberTextBoxSpinHanValue = new NumberTextBoxSpin(MAXHANDVALUE, MINHANDVALUE, false)
            {
                Width = 50,
                Height = 22,
                Margin = new Thickness(5, 0, 0, 0),
                Min = MINHANDVALUE,
            };
            // Bound to the inner TextBox of the spin control rather than the spin control itself.
            // Nullable is turned off on that TextBox before the binding is attached.
            numberTextBoxSpinHanValue.TextBox.Nullable = false;
            // HandVolumn receives the text only when the box loses focus. This box is not hooked
            // to TextBox_LostFocus, so its input goes through the spin control's own handling
            // instead of the reset-to-5 check.
            numberTextBoxSpinHanValue.TextBox.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandVolumn"),
            });
            stackPanelOneRadio.Children.Add(numberTextBoxSpinHanValue);

            // With MINHANDVALUE = 5, the interpolation renders "手(手数须大于等于5)".
            TextBlock textBlockHand = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = $"手(手数须大于等于{MINHANDVALUE})",
            };
            TextBlockExtension.SetForegroundKey(textBlockHand, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockHand);

            // Second row, 15 units below the first. It has no leading label, so it starts directly
            // with its radio.
            StackPanel stackPanelTwoRadio = new StackPanel()
            {
                Margin = new Thickness(0, 15, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // The left margin of 73 takes the place of the label in the first row. It pushes this
            // radio rightward so it sits under the first row's radio instead of at the panel edge.
            RadioButton radioButtonTwoRadio = new RadioButton()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                GroupName = radioGroupName,
                Margin = new Thickness(73, 0, 0, 0),
                Content = "大于",
                FontSize = 13,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            // MultipleRadio is the second flag of the group. Together with HandRadio, it records
            // which of the two thresholds the user selected.
            radioButtonTwoRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("MultipleRadio"),
            });
            stackPanelTwoRadio.Children.Add(radioButtonTwoRadio);

            // Free-text box for the multiple of the previous day's average volume. It is only 50
            // units wide.
            ChangeFoucusTextBox changeFoucusTextBoxTwoRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // Writes to MultipleVolumn only on focus loss, the same moment TextBox_LostFocus runs.
            changeFoucusTextBoxTwoRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("MultipleVolumn"),
            });
            // The handler is attached after the binding. It rewrites invalid text to "5" and calls
            // UpdateSource, so MultipleVolumn ends up with 5 even if the binding has already
            // pushed the bad text.
            changeFoucusTextBoxTwoRadio.LostFocus += TextBox_LostFocus;
            stackPanelTwoRadio.Children.Add(changeFoucusTextBoxTwoRadio);

            TextBlock textBlockTwoRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "倍前一日平均成交量",
            };
            TextBlockExtension.SetForegroundKey(textBlockTwoRadio, BrushKeys.C2);
            stackPanelTwoRadio.Children.Add(textBlockTwoRadio);

            // The order of these Add calls fixes the vertical order: title, explanation, header,
            // then the rows. Building the rows first and adding them last does not change what the
            // user sees.
            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelOneRadio);
            stackPanel.Children.Add(stackPanelTwoRadio);
            return stackPanel;
        }
        /// <summary>
        /// 产生 急涨急跌 参数设置状态
        /// </summary>
        public StackPanel MakeRiseQuicklyFallQuicklyModelStackPanel(string titleText, string explainText, string parameterName, double rightLimit, double leftLimit, object source)
        {
            // Rise/fall-quickly panel. Besides the shared header, it has one row: a caller-named
            // label followed by a two-thumb range slider whose limits are supplied by the caller.
            // `source` must expose RightChangeValue and LeftChangeValue.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            // This row has no top margin of its own. Its vertical spacing comes from the label's
            // top margin of 10 and the slider's top margin of 15.
            StackPanel stackPanelParameter = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            TextBlock textBlockParameterName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(20, 10, 0, 0),
                FontSize = 13,
                Text = parameterName,
            };
            TextBlockExtension.SetForegroundKey(textBlockParameterName, BrushKeys.C2);
            stackPanelParameter.Children.Add(textBlockParameterName);

            // Slider bounds come from leftLimit and rightLimit. Read as a standard .NET format
            // string, "P1" shows a value such as 0.01 as 1.0%, so the bound values are fractions,
            // not percentages. RightOverLimitUseInfinity is set only here and not on the
            // range-balance slider.
            DoubleThumbSlider doubleThumbSliderRange = new DoubleThumbSlider
            {
                Maximum = rightLimit,
                Minimum = leftLimit,
                Width = 300,
                LabelStringFormat = "P1",
                RightOverLimitUseInfinity = true,
                Margin = new Thickness(0, 15, 0, 0),
            };
            // The upper thumb is bound to RightChangeValue and updates on every change, so
            // dragging writes the value continuously instead of only on release or focus loss.
            doubleThumbSliderRange.SetBinding(DoubleThumbSlider.MaxValueDependencyProperty, new Binding
            {
                Source = source,
                Path = new PropertyPath("RightChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            // The lower thumb mirrors the upper one, writing to LeftChangeValue. Together the two
            // properties give the selected range [LeftChangeValue, RightChangeValue].
            doubleThumbSliderRange.SetBinding(DoubleThumbSlider.MinValueDependencyProperty, new Binding
            {
                Source = source,
                Path = new PropertyPath("LeftChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            stackPanelParameter.Children.Add(doubleThumbSliderRange);

            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelParameter);
            return stackPanel;
        }
        /// <summary>
        /// 产生 涨幅胜跌幅 参数设置状态
        /// </summary>
        public StackPanel MakeRiseThanFallThanModelStackPanel(string titleText, string explainText, string parameterName, object source)
        {
            // Rise-than-fall panel. After the shared header comes one row: a caller-named label, a
            // text box bound to ChangePercent, and a "%" suffix.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            // Unlike the slider row in the rise/fall-quickly panel, this row has its own top
            // margin of 18, so its label uses only a left margin.
            StackPanel stackPanelParameter = new StackPanel()
            {
                Margin = new Thickness(0, 18, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            TextBlock textBlockParameterName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 13,
                Text = parameterName,
            };
            TextBlockExtension.SetForegroundKey(textBlockParameterName, BrushKeys.C2);
            stackPanelParameter.Children.Add(textBlockParameterName);

            // At 70 units, this box is wider than the 50-unit count boxes elsewhere in the class.
            ChangeFoucusTextBox changeFoucusTextBoxPercent = new ChangeFoucusTextBox()
            {
                Width = 70,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // ChangePercent is written on focus loss. No TextBox_LostFocus check is attached to
            // this box, so its text reaches the binding without the reset-to-5 rule.
            changeFoucusTextBoxPercent.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("ChangePercent"),
            });
            stackPanelParameter.Children.Add(changeFoucusTextBoxPercent);

            // The "%" is only a label after the box. The box text itself is whatever the user
            // types, with no percent sign.
            TextBlock textBlockPercentSign = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "%",
            };
            TextBlockExtension.SetForegroundKey(textBlockPercentSign, BrushKeys.C2);
            stackPanelParameter.Children.Add(textBlockPercentSign);

            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelParameter);
            return stackPanel;
        }
        /// <summary>
        /// 产生 无参数 参数设置状态
        /// </summary>
        public StackPanel MakeNoParameterModelStackPanel(string titleText, string explainText)
        {
            // Simplest panel: only the title and the wrapped explanation. It takes no source and
            // has no header, so nothing in it is bound.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            return stackPanel;
        }
        /// <summary>
        /// 产生 挂单冲撤 参数设置状态
        /// </summary>
        public StackPanel MakeTopVolumeSlumpModelStackPanel(string titleText, string explainText, string parameterName, object source, string radioGroupName)
        {
            // Resting-order panel. Its two radio rows choose between a hand-count decrease and a
            // percent decrease. `source` must expose HandRadio, RestingOrderHandDecrease,
            // PercentRadio and RestingOrderPercentDecrease, and radioGroupName must be unique
            // among panels shown at the same time.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            StackPanel stackPanelOneRadio = new StackPanel()
            {
                Margin = new Thickness(0, 18, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // The caller's parameterName sits at the start of the first row. The radios in this
            // panel have no Content, so this label and the unit suffixes are the only text in the
            // rows.
            TextBlock textBlockNotice = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 13,
                Text = parameterName,
            };
            TextBlockExtension.SetForegroundKey(textBlockNotice, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockNotice);

            // This radio has no Content, so it appears as a bare circle between the label and the
            // text box.
            RadioButton radioButtonOneRadio = new RadioButton()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                GroupName = radioGroupName,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13
            };
            // Uses the same HandRadio property name as the big-buy panel. If one source object
            // were shared by both panels, both radios would drive the same flag.
            radioButtonOneRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandRadio"),
            });
            stackPanelOneRadio.Children.Add(radioButtonOneRadio);

            ChangeFoucusTextBox changeFoucusTextBoxOneRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // The hand-count decrease is written to RestingOrderHandDecrease on focus loss.
            changeFoucusTextBoxOneRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("RestingOrderHandDecrease"),
            });
            // Only the hand-count box in this panel gets the positive-number check. Text such as
            // "0" or "abc" becomes "5" and is pushed back to RestingOrderHandDecrease.
            changeFoucusTextBoxOneRadio.LostFocus += TextBox_LostFocus;
            stackPanelOneRadio.Children.Add(changeFoucusTextBoxOneRadio);

            TextBlock textBlockOneRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "手",
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadio, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadio);

            StackPanel stackPanelTwoRadio = new StackPanel()
            {
                Margin = new Thickness(0, 15, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // The left margin of 86 stands in for the first row's label, moving this bare radio
            // under the first radio.
            RadioButton radioButtonTwoRadio = new RadioButton()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                GroupName = radioGroupName,
                Margin = new Thickness(86, 0, 0, 0),
                FontSize = 13,
            };
            // PercentRadio is the other flag of the group. Checking it unchecks the first radio,
            // which writes false to HandRadio.
            radioButtonTwoRadio.SetBinding(RadioButton.IsCheckedProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("PercentRadio"),
            });
            stackPanelTwoRadio.Children.Add(radioButtonTwoRadio);

            ChangeFoucusTextBox changeFoucusTextBoxTwoRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // The percent decrease is bound on focus loss. No TextBox_LostFocus handler is
            // attached, so non-positive input is not reset here.
            changeFoucusTextBoxTwoRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("RestingOrderPercentDecrease"),
            });
            stackPanelTwoRadio.Children.Add(changeFoucusTextBoxTwoRadio);

            TextBlock textBlockTwoRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "%",
            };
            TextBlockExtension.SetForegroundKey(textBlockTwoRadio, BrushKeys.C2);
            stackPanelTwoRadio.Children.Add(textBlockTwoRadio);

            // Children are added in the same top-to-bottom order as the big-buy panel, with the
            // two radio rows last.
            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelOneRadio);
            stackPanel.Children.Add(stackPanelTwoRadio);
            return stackPanel;
        }
        /// <summary>
        /// 产生 区间成交剧烈 参数设置状态
        /// </summary>
        public StackPanel MakeRangeVolumeModelStackPanel(string titleText, string explainText, string parameterFirstName, string parameterSecondName, object source)
        {
            // Range-volume panel with two labelled inputs and no radios. The first is a multiple
            // bound to HandAverageVolumn; the second is a percent bound to ChangePercent. Both
            // label texts come from the caller.
            StackPanel stackPanel = new StackPanel();

            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = titleText,
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = explainText,
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            StackPanel stackPanelOneRadio = new StackPanel()
            {
                Margin = new Thickness(0, 18, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            TextBlock textBlockOneRadioNotice = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 13,
                Text = parameterFirstName,
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadioNotice, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadioNotice);

            // The multiple-of-average box uses the same 50-unit width as the other count boxes.
            ChangeFoucusTextBox changeFoucusTextBoxOneRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // HandAverageVolumn is written on focus loss. The range-balance panel binds its first
            // box to the same property name.
            changeFoucusTextBoxOneRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandAverageVolumn"),
            });
            // Invalid or non-positive text is replaced with "5" and written back to
            // HandAverageVolumn through the binding.
            changeFoucusTextBoxOneRadio.LostFocus += TextBox_LostFocus;
            stackPanelOneRadio.Children.Add(changeFoucusTextBoxOneRadio);

            TextBlock textBlockOneRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "倍",
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadio, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadio);

            StackPanel stackPanelTwoRadio = new StackPanel()
            {
                Margin = new Thickness(0, 15, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // The left margin of 42 indents the second label relative to the first label's 16, so
            // the two text boxes sit roughly in a column.
            TextBlock textBlockTwoRadioNotice = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(42, 0, 0, 0),
                FontSize = 13,
                Text = parameterSecondName,
            };
            TextBlockExtension.SetForegroundKey(textBlockTwoRadioNotice, BrushKeys.C2);
            stackPanelTwoRadio.Children.Add(textBlockTwoRadioNotice);

            ChangeFoucusTextBox changeFoucusTextBoxTwoRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // ChangePercent has no LostFocus check attached, matching the rise-than-fall panel's
            // use of the same property.
            changeFoucusTextBoxTwoRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("ChangePercent"),
            });
            stackPanelTwoRadio.Children.Add(changeFoucusTextBoxTwoRadio);

            // Unlike the other suffix labels in this class, this "%" TextBlock has no
            // SetForegroundKey call.
            TextBlock textBlockTwoRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "%",
            };
            stackPanelTwoRadio.Children.Add(textBlockTwoRadio);

            // The two rows are added after the header in the order first-name row, then
            // second-name row.
            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelOneRadio);
            stackPanel.Children.Add(stackPanelTwoRadio);
            return stackPanel;
        }
        /// <summary>
        /// 区间成交均衡
        /// </summary>
        public StackPanel MakeRangeVolumeBalanceModelStackPanel(object source)
        {
            // Range-balance panel. Its texts and slider limits are fixed, so only `source` is
            // passed. `source` must expose HandAverageVolumn, RightChangeValue and
            // LeftChangeValue.
            StackPanel stackPanel = new StackPanel();

            // The title comes from the RangeVolumeBalance key's description instead of a
            // parameter, so it follows whatever text that key carries.
            TextBlock textBlockTitle = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = FutureWatchAssistKey.RangeVolumeBalance.GetDescription(),
            };
            TextBlockExtension.SetForegroundKey(textBlockTitle, BrushKeys.C2);

            // The explanation is a fixed string. It describes a 3-minute versus 15-minute average
            // volume ratio combined with a change-percent range.
            TextBlock textBlockExplain = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 5, 0, 5),
                FontSize = 13,
                LineHeight = 20,
                TextWrapping = TextWrapping.Wrap,
                Width = 385,
                Text = "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且涨跌幅处于设定区间，推送这两段时间均量比值（黄色），可自定义阈值。",
            };
            TextBlockExtension.SetForegroundKey(textBlockExplain, BrushKeys.C2);

            TextBlock textBlockPathName = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 18, 0, 0),
                FontSize = 13,
                Text = "参数设置",
            };
            TextBlockExtension.SetForegroundKey(textBlockPathName, BrushKeys.C2);

            StackPanel stackPanelOneRadio = new StackPanel()
            {
                Margin = new Thickness(0, 18, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // This label combines the name and the comparison word "大于" into one string, where the
            // big-buy panel uses a separate radio Content for "大于".
            TextBlock textBlockOneRadioNotice = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(16, 0, 0, 0),
                FontSize = 13,
                Text = "成交均量：大于",
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadioNotice, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadioNotice);

            ChangeFoucusTextBox changeFoucusTextBoxOneRadio = new ChangeFoucusTextBox()
            {
                Width = 50,
                Margin = new Thickness(5, 0, 0, 0),
            };
            // The same HandAverageVolumn binding as the range-volume panel's first box, written on
            // focus loss.
            changeFoucusTextBoxOneRadio.SetBinding(TextBox.TextProperty, new Binding
            {
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandAverageVolumn"),
            });
            // Applies the reset-to-5 rule to the average-volume multiple.
            changeFoucusTextBoxOneRadio.LostFocus += TextBox_LostFocus;
            stackPanelOneRadio.Children.Add(changeFoucusTextBoxOneRadio);

            TextBlock textBlockOneRadio = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 13,
                Text = "倍",
            };
            TextBlockExtension.SetForegroundKey(textBlockOneRadio, BrushKeys.C2);
            stackPanelOneRadio.Children.Add(textBlockOneRadio);

            StackPanel stackPanelTwoRadio = new StackPanel()
            {
                Margin = new Thickness(0, 15, 0, 0),
                Orientation = Orientation.Horizontal,
            };

            // The left margin of 29 shifts the shorter "涨跌幅：" label so the slider begins near the
            // text box above.
            TextBlock textBlockTwoRadioNotice = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(29, 0, 0, 0),
                FontSize = 13,
                Text = "涨跌幅：",
            };
            TextBlockExtension.SetForegroundKey(textBlockTwoRadioNotice, BrushKeys.C2);
            stackPanelTwoRadio.Children.Add(textBlockTwoRadioNotice);

            // Fixed limits of -0.01 and 0.01, which P1 formatting would label as -1.0% and 1.0%.
            // RightOverLimitUseInfinity is not set on this slider.
            DoubleThumbSlider doubleThumbSliderTwoRadio = new DoubleThumbSlider
            {
                Maximum = 0.01,
                Minimum = -0.01,
                Width = 300,
                LabelStringFormat = "P1",
                Margin = new Thickness(0, 15, 0, 0),
            };
            // Upper thumb bound to RightChangeValue, updating on every change, as in the
            // rise/fall-quickly panel.
            doubleThumbSliderTwoRadio.SetBinding(DoubleThumbSlider.MaxValueDependencyProperty, new Binding
            {
                Source = source,
                Path = new PropertyPath("RightChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            // Lower thumb bound to LeftChangeValue. The selected range is therefore read from the
            // same two properties used by the rise/fall-quickly slider.
            doubleThumbSliderTwoRadio.SetBinding(DoubleThumbSlider.MinValueDependencyProperty, new Binding
            {
                Source = source,
                Path = new PropertyPath("LeftChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            stackPanelTwoRadio.Children.Add(doubleThumbSliderTwoRadio);

            stackPanel.Children.Add(textBlockTitle);
            stackPanel.Children.Add(textBlockExplain);
            stackPanel.Children.Add(textBlockPathName);
            stackPanel.Children.Add(stackPanelOneRadio);
            stackPanel.Children.Add(stackPanelTwoRadio);
            return stackPanel;
        }
        /// <summary>
        /// Shared LostFocus handler for the count and multiple boxes. It keeps a bound value
        /// positive by replacing rejected text with "5" and forcing that text into the source.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Returns without doing anything if the sender is not a TextBox, so attaching this
            // handler to another control has no effect.
            if (sender is TextBox textBox)
            {
                // Accepts any text that parses as a double greater than zero. For example, "3" and
                // "2.5" pass untouched, while "", "abc", "0" and "-1" are all rejected.
                if (!double.TryParse(textBox.Text, out double result) || result <= 0)
                {
                    // Shows the "仅允许输入正整数" tip for the text box with PlacementMode.Bottom before
                    // the text is changed.
                    Weldalio.Sdk.TippBox.Show(null, "仅允许输入正整数", textBox, PlacementMode.Bottom, 2);
                    // The reset value is the literal "5". It is not taken from MINHANDVALUE.
                    textBox.Text = "5";
                    // Setting Text from code does not trigger a LostFocus-mode binding, so the
                    // source is updated explicitly. If the box has no binding, the
                    // null-conditional skips the push and only the displayed text changes.
                    textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            }
        }
    }
}
