/*
 * Builds the WPF settings panels for the alert-assist parameter modules in code. Each method
 * returns a new vertical StackPanel with a title, a wrapped explanation and, for most kinds, a
 * parameter area. Parameter controls use two-way bindings to property names on the caller's source
 * object, such as HandRadio, HandVolumn, ChangePercent and RightChangeValue. That source is the
 * only shared state, and it must expose the names each panel binds. Several count and multiple
 * text boxes also run the shared TextBox_LostFocus check, which resets a non-positive entry to 5
 * and pushes it back to the source. The class holds only readonly limits, so one instance can
 * build any number of panels, and every call creates fresh controls.
 */
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Weldalio.CompositeControl.WatchAssistParameterModel
{
    /// <summary>
    /// 预警辅助参数模块里，不同模块相同的部分
    /// </summary>
    public class WatchAssistModelCommonClass
    {
        //hand参数最小值
        readonly int MINHANDVALUE = 5;
        /// <summary>
        /// Lower bounds for the hand count in the big-buy/big-sell panel: 5 for stock, and 50 when
        /// WatchRange.Option is passed. Together with MAXHANDVALUE (999999999, below int.MaxValue
        /// of 2147483647), they are handed to NumberTextBoxSpin and shown in the hint label.
        /// </summary>
        readonly int MINHANDVALUE_OPTION = 50;

        //hand参数最大值
        readonly int MAXHANDVALUE = 999999999;

        /// <summary>
        /// 制造大买大卖模块所需要的stackpanel
        /// </summary>
        /// <param name="titleText">大卖大买标题</param>
        /// <param name="explainText">大卖大买解释文本</param>
        /// <param name="source">绑定source</param>
        /// <param name="radioGroupName">radiogroup名称</param>
        /// <param name="watchRange"> 股票大买大卖/股票期权大买大卖，传入参数，股票大买大卖min=5.option=50 </param>
        /// <returns></returns>
        public StackPanel MakeBigBuyBigSellModelStackPanel(string titleText, string explainText, object source,
            string radioGroupName, WatchRange watchRange = WatchRange.Stock)
        {
            // Only WatchRange.Option selects 50; Stock, the default, and any other value fall
            // through to 5. The chosen value feeds both the spin box limits and the hint label, so
            // the two agree. For Option the label reads 手(手数须大于等于50).
            var minHandValue = watchRange == WatchRange.Option ? MINHANDVALUE_OPTION : MINHANDVALUE;
            // Outer vertical container. Its children are added near the end in display order,
            // title first, so reordering those Add calls reorders the panel.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            // Every text block here takes its foreground through SetForegroundKey with
            // BrushKeys.C2 rather than a fixed brush; a new label needs the same call to look like
            // the others.
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            // A fixed width of 385 with wrapping makes a long explanation break into several lines
            // at a 20-unit line height instead of widening the panel.
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数上半部分
            StackPanel topParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 18, 0, 0) };

            //“成交手数”这个文字
            TextBlock deadlineTextBlock = new TextBlock() { Text = "成交手数", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontSize = 13 };
            // Only the top row carries this leading label; the bottom row starts directly with its
            // radio button.
            deadlineTextBlock.SetForegroundKey(BrushKeys.C2);

            // The button's text is 大于. It shares radioGroupName with multipleRadioButton, so WPF
            // keeps at most one of the two checked within the same root. Callers should pass a
            // name no other panel in the same window uses, or buttons from different panels would
            // clear each other.
            RadioButton greaterHandRadioButton = new RadioButton() { Content = "大于", HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, FontSize = 13,HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Center, GroupName = radioGroupName, Margin = new Thickness(5, 0, 0, 0) };
            // TwoWay with PropertyChanged writes IsChecked to HandRadio as soon as it changes.
            // When the other button in the group is checked, this one is cleared and that false
            // also reaches the source, so the source sees both sides of the switch.
            greaterHandRadioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandRadio"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            // The spin box receives MAXHANDVALUE and minHandValue in its constructor, and Min is
            // set again to the same value. For Stock the range passed is 5 to 999999999.
            NumberTextBoxSpin handValueTextBox = new NumberTextBoxSpin(MAXHANDVALUE, minHandValue, false) { Width = 50, Height = 22, Margin = new Thickness(5, 0, 0, 0), Min = minHandValue };
            handValueTextBox.TextBox.Nullable = false;
            // The binding sits on the spin control's inner TextBox, the same box whose Nullable
            // was switched off. With LostFocus, HandVolumn changes only when focus leaves the box,
            // not on each keystroke. This box gets no TextBox_LostFocus handler; its only bounds
            // here are the ones passed to the spin control.
            handValueTextBox.TextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandVolumn"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,

            });
            
            //"手"这个文字
            TextBlock handTextBlock = new TextBlock() { Text = $"手(手数须大于等于{minHandValue})", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            // The hint text is built from minHandValue. For example, Stock gives 手(手数须大于等于5).
            handTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数下半部分
            StackPanel bottomParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 15, 0, 0) };

            //radio button
            RadioButton multipleRadioButton = new RadioButton() { Content = "大于", FontSize = 13, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Top, GroupName = radioGroupName, Margin = new Thickness(73, 0, 0, 0) };
            // Bound to MultipleRadio in the same way HandRadio is bound above. The 73-unit left
            // margin takes the place of the label that begins the top row.
            multipleRadioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("MultipleRadio"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,

            });

            ChangeFoucusTextBox multipleValueTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            // MultipleVolumn is written when focus leaves the box, not while typing.
            multipleValueTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("MultipleVolumn"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,

            });
            // The binding and this handler both react to LostFocus. The handler ends with an
            // explicit UpdateSource, so an entry such as 0 or abc is replaced by 5 and that 5
            // reaches MultipleVolumn whichever of the two runs first.
            multipleValueTextBox.LostFocus += TextBox_LostFocus;


            //“倍前一日平均成交量”这个文字
            TextBlock TermTextBlock = new TextBlock() { Text = "倍前一日平均成交量", FontSize = 13, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
            // The unit label reads after the multiple box, so the row reads: 大于, value, 倍前一日平均成交量.
            TermTextBlock.SetForegroundKey(BrushKeys.C2);

            // Children are attached in display order: title, explanation, the 参数设置 heading, then
            // the two parameter rows. The rows are filled after they are added, which WPF allows
            // because layout happens later.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(topParameterStackPanel);
            sp.Children.Add(bottomParameterStackPanel);

            //将上半部分的各个内容加入上半部分的stackpanel
            topParameterStackPanel.Children.Add(deadlineTextBlock);
            // Top row, left to right: label 成交手数, the 大于 radio button, the spin box and the hint
            // label.
            topParameterStackPanel.Children.Add(greaterHandRadioButton);
            topParameterStackPanel.Children.Add(handValueTextBox);
            topParameterStackPanel.Children.Add(handTextBlock);

            //将下半部分的各个内容加入下半部分的stackpanel
            bottomParameterStackPanel.Children.Add(multipleRadioButton);
            // Bottom row, left to right: radio button, multiple box, then the unit text.
            bottomParameterStackPanel.Children.Add(multipleValueTextBox);
            bottomParameterStackPanel.Children.Add(TermTextBlock);
            // Each call returns a new panel. A WPF element can have only one parent, so each
            // returned panel belongs in one container.
            return sp;
        }

        /// <summary>
        /// 制造急升急跌模块所需要的stackpanel
        /// </summary>
        /// <param name="titleText">超短模块标题</param>
        /// <param name="explainText">超短模块解释文本</param>
        /// <param name="parameterName">参数名字</param>
        /// <param name="rightLimit">滑动条最右边定义数值</param>
        /// <param name="leftLimit">滑动条最左边定义数值</param>
        /// <param name="source">绑定source</param>
        /// <returns></returns>
        public StackPanel MakeRiseQuicklyFallQuicklyModelStackPanel(string titleText, string explainText,string parameterName, double rightLimit,double leftLimit, object source)
        {
            //参数所在的横向stackpanel
            var pramTBStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            // Builds the same header as the big-buy panel, then a single horizontal row holding
            // the parameter name and a two-thumb slider. No radio group and no positive-value
            // check are involved.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            // The title, explanation and heading blocks repeat the same settings in every builder
            // of this class, so a style change must be made in each one.
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数名字textblock
            TextBlock deadlineTextBlock = new TextBlock() { Text = parameterName, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(20, 10, 0, 0), FontSize = 13 };
            deadlineTextBlock.SetForegroundKey(BrushKeys.C2);
            // The row panel has no margin of its own; the label's top margin of 10 and the
            // slider's top margin of 15 give the vertical offset.
            pramTBStackPanel.Children.Add(deadlineTextBlock);

            //双轴滑动条
            DoubleThumbSlider doubleThumbSlider = new DoubleThumbSlider()
            {
                Maximum = rightLimit,
                Minimum = leftLimit,
                Width = 300,
                LabelStringFormat = "P1",
                RightOverLimitUseInfinity =true,
                Margin = new Thickness(0, 15, 0, 0)
            };

            //绑定触发提醒位置的最大值
            doubleThumbSlider.SetBinding(DoubleThumbSlider.MaxValueDependencyProperty, new Binding()
            {
                Source = source,
                Path = new PropertyPath("RightChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            // The slider range is leftLimit to rightLimit exactly as the caller gives them, with
            // no check on their order here. Labels use the standard P1 format, which multiplies by
            // 100 and shows one decimal, so 0.015 shows as 1.5%. MinValue goes to LeftChangeValue
            // and MaxValue, bound just above, goes to RightChangeValue. Both are written to the
            // source on every change.
            doubleThumbSlider.SetBinding(DoubleThumbSlider.MinValueDependencyProperty, new Binding()
            {
                Source = source,
                Path = new PropertyPath("LeftChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            // The slider is added after the label, so it sits to the right of the parameter name.
            pramTBStackPanel.Children.Add(doubleThumbSlider);

            // Only four children are added: this panel has one parameter row, not two.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(pramTBStackPanel);
           

            return sp;
        }


        /// <summary>
        /// 制造冲高回落或者过冲回弹模块所需要的stackpanel
        /// </summary>
        /// <param name="titleText">超短模块标题</param>
        /// <param name="explainText">超短模块解释文本</param>
        /// <param name="parameterName">参数名字</param>
        /// <param name="source">绑定source</param>
        /// <returns></returns>
        public StackPanel MakeRiseThanFallThanModelStackPanel(string titleText, string explainText, string parameterName, object source)
        {
            // Same header layout as the other builders, followed by one row: the parameter name, a
            // 70-wide text box bound to ChangePercent, and a % label.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //穿透价格或穿透价趋势
            StackPanel penetratePriceStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 18, 0, 0) };
            //"穿透价格或穿透价趋势"textblock
            TextBlock penetratePriceTextBlock = new TextBlock() { Text = parameterName, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontSize = 13 };
            penetratePriceTextBlock.SetForegroundKey(BrushKeys.C2);
            penetratePriceStackPanel.Children.Add(penetratePriceTextBlock);

            //穿透价格趋势变化率textbox
            ChangeFoucusTextBox penetratePriceChangeTextBox = new ChangeFoucusTextBox() { Width = 70, Margin = new Thickness(5, 0, 0, 0) };
            // ChangePercent is updated when focus leaves the box. No TextBox_LostFocus handler is
            // attached, so this class does not reset zero or negative entries here.
            penetratePriceChangeTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("ChangePercent"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });

            //"%"这个文字
            TextBlock percentTextBlock = new TextBlock() { Text = "%", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            percentTextBlock.SetForegroundKey(BrushKeys.C2);

            // The text box goes in before the % label, so the unit reads after the value.
            penetratePriceStackPanel.Children.Add(penetratePriceChangeTextBox);
            penetratePriceStackPanel.Children.Add(percentTextBlock);

            // Display order: title, explanation, heading, then the single parameter row.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(penetratePriceStackPanel);

            return sp;
        }

        /// <summary>
        /// 制造没有参数模块所需要的stackpanel
        /// </summary>
        /// <param name="titleText">超短模块标题</param>
        /// <param name="explainText">超短模块解释文本</param>
        /// <returns></returns>
        public StackPanel MakeNoParameterModelStackPanel(string titleText, string explainText)
        {
            // Creates only the title and explanation. There is no 参数设置 heading and no binding, so
            // no source object is needed.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            // Two children only; the returned panel has no editable values.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);

            return sp;
        }

        /// <summary>
        /// 制造大单成交量明显缩减
        /// </summary>
        /// <param name="titleText">超短模块标题</param>
        /// <param name="explainText">超短模块解释文本</param>
        /// <param name="parameterName">参数名字</param>
        /// <param name="source">绑定source</param>
        /// <returns></returns>
        public StackPanel MakeTopVolumeSlumpModelStackPanel(string titleText, string explainText,string parameterName,object source,string radioGroupName)
        {
            // Two-row layout like the big-buy panel, but both radio buttons have no Content, so
            // the texts beside them carry the meaning. The top row holds a hand count bound to
            // RestingOrderHandDecrease; the bottom row holds a percent bound to
            // RestingOrderPercentDecrease.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数上半部分
            StackPanel topParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 18, 0, 0) };

            //“参数名字”这个文字
            TextBlock deadlineTextBlock = new TextBlock() { Text = parameterName, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontSize = 13 };
            deadlineTextBlock.SetForegroundKey(BrushKeys.C2);

            // This button has no text. It shares radioGroupName with percentRadioButton, so
            // checking one clears the other, and each writes its state to HandRadio or
            // PercentRadio.
            RadioButton greaterHandRadioButton = new RadioButton() {FontSize = 13,HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Center, GroupName = radioGroupName, Margin = new Thickness(5, 0, 0, 0) };
            greaterHandRadioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandRadio"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            ChangeFoucusTextBox handValueTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            handValueTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("RestingOrderHandDecrease"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });
            // Only the hand box gets TextBox_LostFocus. The percent box below does not, so only
            // the hand count is reset to 5 when it is not a positive number.
            handValueTextBox.LostFocus += TextBox_LostFocus;

            //"手"这个文字
            TextBlock handTextBlock = new TextBlock() { Text = "手", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            handTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数下半部分
            StackPanel bottomParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 15, 0, 0) };

            //radio button
            RadioButton percentRadioButton = new RadioButton() {FontSize = 13, HorizontalAlignment = HorizontalAlignment.Left,VerticalAlignment = VerticalAlignment.Top, GroupName = radioGroupName, Margin = new Thickness(86, 0, 0, 0) };
            // The 86-unit left margin takes the place of the parameter label that begins the top
            // row.
            percentRadioButton.SetBinding(RadioButton.IsCheckedProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("PercentRadio"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            ChangeFoucusTextBox percentValueTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            // RestingOrderPercentDecrease is written on lost focus, with no positive-value check
            // in this class.
            percentValueTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("RestingOrderPercentDecrease"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });

            //“%”这个文字
            TextBlock percent = new TextBlock() { Text = "%", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            percent.SetForegroundKey(BrushKeys.C2);


            // Display order: title, explanation, heading, hand row, percent row.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(topParameterStackPanel);
            sp.Children.Add(bottomParameterStackPanel);

            //将上半部分的各个内容加入上半部分的stackpanel
            topParameterStackPanel.Children.Add(deadlineTextBlock);
            topParameterStackPanel.Children.Add(greaterHandRadioButton);
            topParameterStackPanel.Children.Add(handValueTextBox);
            topParameterStackPanel.Children.Add(handTextBlock);

            //将下半部分的各个内容加入下半部分的stackpanel
            bottomParameterStackPanel.Children.Add(percentRadioButton);
            bottomParameterStackPanel.Children.Add(percentValueTextBox);
            bottomParameterStackPanel.Children.Add(percent);

            // As with the other builders, a new set of controls is returned on every call.
            return sp;
        }

        /// <summary>
        /// 大单均量超越普通模块的stackpanel
        /// accumulate_from_initial、big_volume_amplified
        /// </summary>
        /// <param name="titleText"></param>
        /// <param name="explainText"></param>
        /// <param name="parameterFirstName"></param>
        /// <param name="parameterSecondName"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public StackPanel MakeRangeVolumeModelStackPanel(string titleText, string explainText, string parameterFirstName,string parameterSecondName, object source)
        {
            // Builds two rows with no radio buttons, so both values are always editable: a
            // multiple bound to HandAverageVolumn with a 倍 suffix, then a percent bound to
            // ChangePercent with a % suffix.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = titleText, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = explainText, Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数上半部分
            StackPanel topParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 18, 0, 0) };

            //“参数名字第一个”这个文字
            TextBlock paramFirstTextBlock = new TextBlock() { Text = parameterFirstName, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontSize = 13 };
            paramFirstTextBlock.SetForegroundKey(BrushKeys.C2);

            ChangeFoucusTextBox changePercentTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            changePercentTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandAverageVolumn"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });
            // The positive check applies to the multiple only; the ChangePercent box in the second
            // row has no handler.
            changePercentTextBox.LostFocus += TextBox_LostFocus;

            //"倍"这个文字
            TextBlock percentTextBlock = new TextBlock() { Text = "倍", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            percentTextBlock.SetForegroundKey(BrushKeys.C2);

            topParameterStackPanel.Children.Add(paramFirstTextBlock);
            topParameterStackPanel.Children.Add(changePercentTextBox);
            topParameterStackPanel.Children.Add(percentTextBlock);

            //参数放在一块
            StackPanel parameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 15, 0, 0) };
            // The second-row label uses a 42-unit left margin instead of 16, which indents it
            // relative to the first label.
            TextBlock paramSecondTextBlock = new TextBlock() { Text = parameterSecondName, FontSize = 13, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(42, 0, 0, 0) };
            paramSecondTextBlock.SetForegroundKey(BrushKeys.C2);

            ChangeFoucusTextBox paramChangePercentTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            // Same ChangePercent path as the single-row rise/fall panel, updated when focus leaves
            // the box.
            paramChangePercentTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("ChangePercent"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });

            TextBlock paramPercentTextBlock = new TextBlock() { Text = "%", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

            // Second row, left to right: label, percent box, %.
            parameterStackPanel.Children.Add(paramSecondTextBlock);
            parameterStackPanel.Children.Add(paramChangePercentTextBox);
            parameterStackPanel.Children.Add(paramPercentTextBlock);



            // Display order: title, explanation, heading, multiple row, percent row.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(topParameterStackPanel);
            sp.Children.Add(parameterStackPanel);

            return sp;
        }

        /// <summary>
        /// 大单明显放量模块的parameter
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public StackPanel MakeRangeVolumeBalanceModelStackPanel(object source)
        {
            // Fixed-content builder. The title comes from
            // WatchAssistKey.RangeVolumeBalance.GetDescription() and the explanation text is built
            // in, so the caller supplies only the binding source. The explanation describes
            // comparing the last 3 minutes' average volume with the previous 15 minutes' and
            // requiring the price change to fall inside the chosen range.
            StackPanel sp = new StackPanel();

            //大买大卖的说明文字
            TextBlock titleTextBlock = new TextBlock() { Text = WatchAssistKey.RangeVolumeBalance.GetDescription(), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            titleTextBlock.SetForegroundKey(BrushKeys.C2);

            //大买大卖的文字解释
            TextBlock buyBuySellTextBlock = new TextBlock() { TextWrapping = TextWrapping.Wrap, Width = 385, Text = "最近3分钟的成交量均量达到前15分钟成交量均量的设定倍数，且涨跌幅处于设定区间，推送这两段时间均量比值（黄色），可自定义阈值。", Margin = new Thickness(16, 5, 0, 5), FontSize = 13, LineHeight = 20, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            buyBuySellTextBlock.SetForegroundKey(BrushKeys.C2);

            //“参数设置”这个文字
            TextBlock paramTextBlock = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Text = "参数设置", Margin = new Thickness(16, 18, 0, 0), FontSize = 13 };
            paramTextBlock.SetForegroundKey(BrushKeys.C2);

            //参数上半部分
            StackPanel topParameterStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 18, 0, 0) };

            //“成交量均量”这个文字
            TextBlock deadlineTextBlock = new TextBlock() { Text = "成交均量：大于", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0, 0, 0), FontSize = 13 };
            deadlineTextBlock.SetForegroundKey(BrushKeys.C2);

            ChangeFoucusTextBox changeAverageHandTextBox = new ChangeFoucusTextBox() { Width = 50, Margin = new Thickness(5, 0, 0, 0) };
            changeAverageHandTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath("HandAverageVolumn"),
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            });
            // A non-positive or non-numeric multiple is reset to 5 and written back to
            // HandAverageVolumn.
            changeAverageHandTextBox.LostFocus += TextBox_LostFocus;

            //"倍"这个文字
            TextBlock averageHandTextBlock = new TextBlock() { Text = $"倍", FontSize = 13, Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
            averageHandTextBlock.SetForegroundKey(BrushKeys.C2);

            //涨跌幅
            StackPanel chagePriceStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 15, 0, 0) };
            TextBlock changePriceTextBlock = new TextBlock() { Text = "涨跌幅：", FontSize = 13, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(29, 0, 0, 0) };
            changePriceTextBlock.SetForegroundKey(BrushKeys.C2);

            // The range is fixed at -0.01 to 0.01, shown with P1 as -1.0% to 1.0%. Unlike the
            // rise/fall slider, RightOverLimitUseInfinity is not set here.
            DoubleThumbSlider doubleThumbSlider = new DoubleThumbSlider()
            {
                Maximum = 0.01,
                Minimum = -0.01,
                Width = 300,
                LabelStringFormat = "P1",
                Margin = new Thickness(0, 15, 0, 0)
            };

            //绑定触发提醒位置的最大值
            doubleThumbSlider.SetBinding(DoubleThumbSlider.MaxValueDependencyProperty, new Binding()
            {
                Source = source,
                Path = new PropertyPath("RightChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            // Uses the same LeftChangeValue and RightChangeValue names as
            // MakeRiseQuicklyFallQuicklyModelStackPanel, so a source for either panel must expose
            // both as bindable properties.
            doubleThumbSlider.SetBinding(DoubleThumbSlider.MinValueDependencyProperty, new Binding()
            {
                Source = source,
                Path = new PropertyPath("LeftChangeValue"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });

            // Top row: label 成交均量：大于, the multiple box, then 倍.
            topParameterStackPanel.Children.Add(deadlineTextBlock);
            topParameterStackPanel.Children.Add(changeAverageHandTextBox);
            topParameterStackPanel.Children.Add(averageHandTextBlock);

            // Second row: label 涨跌幅：, then the slider.
            chagePriceStackPanel.Children.Add(changePriceTextBlock);
            chagePriceStackPanel.Children.Add(doubleThumbSlider);

            // Display order: title, explanation, heading, volume row, price-change row.
            sp.Children.Add(titleTextBlock);
            sp.Children.Add(buyBuySellTextBlock);
            sp.Children.Add(paramTextBlock);
            sp.Children.Add(topParameterStackPanel);
            sp.Children.Add(chagePriceStackPanel);

            return sp;
        }


        /// <summary>
        /// 限制textbox的数值必须大于零，否则给出报错
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Shared lost-focus check for the count and multiple text boxes. A sender that is not
            // a TextBox is ignored.
            if (sender is TextBox textbox)
            {
                // Any text that parses as a double greater than zero passes, under the current
                // culture: 3 passes, while 0, -2, an empty box or abc fail. TryParse returns false
                // instead of throwing, so bad input never raises an exception here.
                if (!double.TryParse(textbox.Text, out var num) || num <= 0)
                {
                    // Shows the message 仅允许输入正整数 (only positive integers allowed) through
                    // Sdk.TippBox.Show, passing the text box, PlacementMode.Bottom and 2 as the
                    // other arguments.
                    Sdk.TippBox.Show(null, "仅允许输入正整数", textbox, PlacementMode.Bottom, 2);
                    // The fallback is always 5, whichever property the box is bound to, whether a
                    // hand count or a multiple.
                    textbox.Text = "5";
                    // Setting Text from code does not push to the source under a LostFocus
                    // trigger, so UpdateSource writes the 5 back explicitly. The null-conditional
                    // call skips a box whose Text has no binding.
                    textbox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                }
            }
        }

    }
}
