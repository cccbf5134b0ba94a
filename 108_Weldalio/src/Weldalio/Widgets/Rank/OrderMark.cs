/*
 * Defines how order entries are marked by lot size, with an abstract base and two implementations.
 * SpecifiedOrderMark matches one exact number of hands typed into a digit-only box. RangeOrderMark
 * combines two such boxes as a minimum and a maximum and re-raises their events as its own. Both
 * convert hands to shares with the security's ShareCountPerUnit before querying a DelegateIndex,
 * and their filter results feed CountOutValue, whose texts come from RankController.FormatMarkInfo
 * and the language lookup.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets.Rank
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Weldalio.Api.Quotes;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces;
    using Weldalio.Sdk.controls.Rank;
    using Weldalio.Sdk.Controls;
    using Weldalio.UI;
    using Weldalio.UI.Data;
    using Weldalio.UI.Controls;

    /// <summary>
    /// 单笔标记委托类型
    /// </summary>
    public abstract class OrderMark
    {
        /// <summary>
        /// Matches any run of characters other than the digits 0 to 9.
        /// </summary>
        private readonly Regex re = new ("[^0-9]+", RegexOptions.Compiled);

        /// <summary>
        /// 当前标记类型在多语言文件的Key
        /// </summary>
        public abstract string NameKey { get; }

        /// <summary>
        /// 标记类型输入所属的UI控件
        /// </summary>
        public abstract FrameworkElement InputControl { get; }

        /// <summary>
        /// 外部输入同步到输入UI标记控件
        /// </summary>
        /// <param name="input">输入</param>
        /// <param name="triggerEvent">是否触发事件</param>
        /// <returns>同步输入结果</returns>
        public abstract bool SyncInput(string input, bool triggerEvent = true);

        /// <summary>
        /// 根据标记类型筛选数据
        /// </summary>
        /// <param name="index">当前标记的委托params</param>
        /// <param name="security">当前股票</param>
        /// <returns>筛选的结果</returns>
        public abstract IEnumerable<(OrderLevelItem Item, long CountIndex)> DoFilter(
            DelegateIndex index, Security security);

        /// <summary>
        /// 返回统计的结果
        /// </summary>
        /// <param name="index">当前标记的委托params</param>
        /// <param name="security">当前股票</param>
        /// <param name="localPrice">价格</param>
        /// <returns>统计的结果</returns>
        public abstract string? CountOutValue(DelegateIndex index, Security security, double localPrice);

        /// <summary>
        /// 是否在数据的范围内
        /// </summary>
        /// <param name="volume">委托控件</param>
        /// <param name="security">股票模型</param>
        /// <returns>是否在范围</returns>
        public abstract bool IsVolumeInRange(VolumePanle volume, Security security);

        /// <summary>
        /// 手数文本框 键盘按下事件
        /// </summary>
        public event KeyEventHandler? PreviewKeyDown;

        /// <summary>
        /// 手数文本框 鼠标左键按下事件
        /// </summary>
        public event MouseButtonEventHandler? PreviewMouseLeftButtonDown;

        /// <summary>
        /// 手数文本框 输入值改变事件
        /// </summary>
        public event EventHandler? TextChanged;

        /// <summary>
        /// 手数文本框 输入值之前预览事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected void MarkTextBox_PreviewTextInput(
            object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the input, so a typed "5" gets through but "a", "-"
            // or "." is discarded before it reaches the box.
            e.Handled = this.re.IsMatch(e.Text);
        }

        /// <summary>
        /// 手数文本框 键盘按下事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected void MarkTextBox_PreviewKeyDown(
            object sender, KeyEventArgs e)
        {
            // Subscribers see the key first and may set Handled themselves; their choice is kept,
            // and Space is always swallowed on top of it.
            this.PreviewKeyDown?.Invoke(this, e);
            e.Handled = e.Handled || e.Key == Key.Space;
        }

        /// <summary>
        /// 手数文本框 鼠标左键按下事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected void MarkTextBox_PreviewMouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            // The mark object, not the text box, is passed as the sender.
            this.PreviewMouseLeftButtonDown?.Invoke(this, e);
        }

        /// <summary>
        /// 手数文本框 输入值改变事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected void MarkTextBox_TextChanged(
            object sender, EventArgs e)
        {
            this.TextChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// 指定的单笔标记委托类型实现
    /// </summary>
    internal class SpecifiedOrderMark : OrderMark
    {
        /// <summary>
        /// With digit-only input, a MaxLength of 4 caps an entry at 9999 hands.
        /// </summary>
        private readonly WeldalioNumberTextBox _markTextBox = new WeldalioNumberTextBox { MaxLength = 4 };

        /// <summary>
        /// This flag is cleared only while SyncInput runs with triggerEvent false, so a
        /// programmatic update does not raise TextChanged.
        /// </summary>
        private bool _triggerEvent = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecifiedOrderMark"/> class.
        /// </summary>
        /// <param name="width">控件宽度</param>
        /// <param name="previewTextKey">属性提示框文本语言Key</param>
        public SpecifiedOrderMark(double width = 90, string previewTextKey = "WeldalioNumberTextBox.PleaseEnterNumber")
        {
            this._markTextBox.Width = width;
            this._markTextBox.PreviewTextKey = previewTextKey;
            // Turning off the input method keeps IME composition out of the box and leaves only
            // direct key input.
            InputMethod.SetIsInputMethodEnabled(this._markTextBox, false);
            this._markTextBox.PreviewTextInput += this.MarkTextBox_PreviewTextInput;
            this._markTextBox.PreviewKeyDown += this.MarkTextBox_PreviewKeyDown;
            this._markTextBox.PreviewMouseLeftButtonDown += this.MarkTextBox_PreviewMouseLeftButtonDown;
            this._markTextBox.TextChanged += this.MarkTextBox_TextChanged;
            // ValueChanged is re-raised for RangeOrderMark, which stores the latest value of each
            // box from it.
            this._markTextBox.ValueChanged += this.MarkTextBox_ValueChanged;
        }

        /// <summary>
        /// 数值改变事件
        /// </summary>
        public event EventHandler<FunctionEventArgs<decimal>>? ValueChanged;

        private void MarkTextBox_ValueChanged(object sender, FunctionEventArgs<decimal> e)
        {
            this.ValueChanged?.Invoke(this, e);
        }

        private void MarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While SyncInput runs with triggerEvent false, text changes stop here and never reach
            // the base event.
            if (this._triggerEvent == false)
            {
                return;
            }

            base.MarkTextBox_TextChanged(this, e);
        }

        /// <inheritdoc />
        public override FrameworkElement InputControl
        {
            get
            {
                return this._markTextBox;
            }
        }

        /// <inheritdoc />
        public override string NameKey
        {
            get
            {
                return "Common.Specified";
            }
        }

        /// <inheritdoc />
        public override bool SyncInput(string input, bool triggerEvent = true)
        {
            // Input that equals the current text, or is not a decimal, changes nothing and returns
            // false; for example, "12" over an existing "12" returns false.
            if (this._markTextBox.Text == input || !decimal.TryParse(input, out var retValue))
            {
                return false;
            }

            this._triggerEvent = triggerEvent;
            this._markTextBox.UpdateValue(retValue);
            // The flag is restored at once so that later typing by the user raises TextChanged
            // again.
            this._triggerEvent = true;
            return true;
        }

        /// <inheritdoc />
        public override IEnumerable<(OrderLevelItem Item, long CountIndex)> DoFilter(
            DelegateIndex index, Security security)
        {
            if (string.IsNullOrEmpty(this._markTextBox.Text))
            {
                yield break;
            }

            // Only whole numbers are searched; an empty box, or text such as "1.5", yields no
            // items.
            if (!long.TryParse(this._markTextBox.Text, out var markVolume))
            {
                yield break;
            }

            // The box holds hands but the index is keyed in shares: with a ShareCountPerUnit of
            // 100, an entry of 5 looks up volume 500.
            foreach (var item in index.FindByVolume(
                markVolume * security.Market.Info.ShareCountPerUnit))
            {
                yield return item;
            }
        }

        /// <inheritdoc />
        public override string? CountOutValue(DelegateIndex index, Security security, double localPrice)
        {
            if (!long.TryParse(this._markTextBox.Text, out var markVolume))
            {
                return null;
            }

            // Only the first exact match is described. When none is found, the default tuple
            // reaches GetMarkInfo with a null Item.
            return DisplayEx.GetMarkInfo(
                index.FindByVolume(markVolume * security.Market.Info.ShareCountPerUnit).FirstOrDefault(),
                security,
                localPrice);
        }

        /// <inheritdoc />
        public override bool IsVolumeInRange(VolumePanle volume, Security security)
        {
            // Unlike DoFilter, this passes the hand count unconverted along with the unit size,
            // and uses the same value for both bounds.
            return long.TryParse(this._markTextBox.Text, out var markVolume)
                   && volume.IsVolumeHandsInRange(
                       markVolume, markVolume, security.Market.Info.ShareCountPerUnit);
        }
    }

    /// <summary>
    /// 范围的单笔标记委托类型实现
    /// </summary>
    internal class RangeOrderMark : OrderMark
    {
        /// <summary>
        /// Each box gets a width of 50 and its own prompt text key.
        /// </summary>
        private readonly SpecifiedOrderMark _min = new SpecifiedOrderMark(50, "Common.Min");

        private readonly SpecifiedOrderMark _max = new SpecifiedOrderMark(50, "Common.Max");

        /// <summary>
        /// Holds, from left to right, the minimum box, a spacer 16 wide containing a separator, and
        /// the maximum box.
        /// </summary>
        private readonly StackPanel stack = new StackPanel { Orientation = Orientation.Horizontal };

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeOrderMark"/> class.
        /// </summary>
        public RangeOrderMark()
        {
            // The stored bounds used by DoFilter and IsVolumeInRange come from ValueChanged, not
            // from TextChanged.
            this._min.ValueChanged += this.Min_ValueChanged;
            this._max.ValueChanged += this.Max_ValueChanged;
            this.stack.Children.Add(this._min.InputControl);
            var split = new Separator { Width = 8 };
            var dock = new DockPanel { LastChildFill = true, Width = 16 };
            dock.AddChild(split, Dock.Left);
            this.stack.Children.Add(dock);
            this.stack.Children.Add(this._max.InputControl);
            // Events from either box are re-raised with this range object as the sender, so
            // listeners need not know which box changed.
            this._min.PreviewKeyDown += this.All_PreviewKeyDown;
            this._min.PreviewMouseLeftButtonDown += this.All_PreviewMouseLeftButtonDown;
            this._min.TextChanged += this.All_TextChanged;
            this._max.PreviewKeyDown += this.All_PreviewKeyDown;
            this._max.PreviewMouseLeftButtonDown += this.All_PreviewMouseLeftButtonDown;
            this._max.TextChanged += this.All_TextChanged;
        }

        private void All_TextChanged(object sender, EventArgs e)
        {
            this.MarkTextBox_TextChanged(this, e);
        }

        private void All_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.MarkTextBox_PreviewMouseLeftButtonDown(this, e);
        }

        private void All_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.MarkTextBox_PreviewKeyDown(this, e);
        }

        /// <summary>
        /// Stays null until the maximum box raises ValueChanged; a null bound is treated as open.
        /// </summary>
        private decimal? _maxValue;

        private void Max_ValueChanged(object sender, FunctionEventArgs<decimal> e)
        {
            this._maxValue = e.Info;
        }

        private decimal? _minValue;

        private void Min_ValueChanged(object sender, FunctionEventArgs<decimal> e)
        {
            this._minValue = e.Info;
        }

        /// <inheritdoc />
        public override FrameworkElement InputControl
        {
            get
            {
                return this.stack;
            }
        }

        /// <inheritdoc />
        public override string NameKey
        {
            get
            {
                return "Common.Range";
            }
        }

        /// <inheritdoc />
        public override IEnumerable<(OrderLevelItem Item, long CountIndex)> DoFilter(
            DelegateIndex index, Security security)
        {
            // When neither bound is set, nothing is matched rather than every entry.
            if (!this._minValue.HasValue && !this._maxValue.HasValue)
            {
                yield break;
            }

            // A missing bound falls back to the extreme long value. For example, a minimum of 10
            // with no maximum and a unit of 100 searches from 1000 up to long.MaxValue.
            foreach (var item in index.FindByVolumeRange(
                this._minValue.HasValue
                    ? (long)this._minValue.Value * security.Market.Info.ShareCountPerUnit
                    : long.MinValue,
                this._maxValue.HasValue
                    ? (long)this._maxValue.Value * security.Market.Info.ShareCountPerUnit
                    : long.MaxValue))
            {
                yield return item;
            }
        }

        /// <inheritdoc />
        public override bool SyncInput(string input, bool triggerEvent = true)
        {
            // External input only fills the minimum box, with its own event suppressed; one
            // TextChanged is then raised for the range as a whole when triggerEvent is true.
            if (!this._min.SyncInput(input, triggerEvent: false))
            {
                return false;
            }

            if (triggerEvent)
            {
                this.MarkTextBox_TextChanged(this, EventArgs.Empty);
            }

            return true;
        }

        /// <inheritdoc />
        public override string? CountOutValue(DelegateIndex index, Security security, double localPrice)
        {
            // Sums the volume over every matched entry, whereas the specified mark reports only
            // one entry's CountIndex.
            long totalVolume = 0;
            int totalLevel = 0;
            foreach (var item in this.DoFilter(index, security))
            {
                totalVolume += item.Item.Volume;
                totalLevel++;
            }

            // With no match the result is null, so callers get no text rather than a zero total.
            if (totalLevel == 0)
            {
                return null;
            }

            // The summed share volume goes through the same formatter that GetMarkInfo uses, and
            // the composed text then goes through the language lookup.
            var (volumeInfo, moneyInfo) = RankController.FormatMarkInfo(security, totalVolume, localPrice);
            return Theme.Languages.GetCurrentLanguageText($"共计：{volumeInfo}，{moneyInfo}", true);
        }

        /// <inheritdoc />
        public override bool IsVolumeInRange(VolumePanle volume, Security security)
        {
            // Follows the same rule as DoFilter: an empty range is never in range.
            if (!this._minValue.HasValue && !this._maxValue.HasValue)
            {
                return false;
            }

            // The bounds are passed in hands along with the unit size, not multiplied as they are
            // in DoFilter.
            return volume.IsVolumeHandsInRange(
                this._minValue.HasValue ? (long)this._minValue.Value : long.MinValue,
                this._maxValue.HasValue ? (long)this._maxValue.Value : long.MaxValue,
                security.Market.Info.ShareCountPerUnit);
        }
    }

    /// <summary>
    /// 扩展方法
    /// </summary>
    public static class DisplayEx
    {
        /// <summary>
        /// Turns one filter result into display text; SpecifiedOrderMark.CountOutValue uses it.
        /// </summary>
        public static string GetMarkInfo(
            this (OrderLevelItem Item, long CountIndex)? data, Security security, double localPrice)
        {
            // Both a missing tuple and a default tuple whose Item is null lead to the not-found
            // text.
            if (data.HasValue && data.Value.Item is { })
            {
                // The CountIndex, not the item's own volume, is what gets formatted into the
                // volume and money texts.
                var (volume, money) = RankController.FormatMarkInfo(security, data.Value.CountIndex, localPrice);
                return Theme.Languages.GetCurrentLanguageText($"前方：{volume}，{money}", true);
            }
            else
            {
                return Theme.Languages.GetCurrentLanguageText("未找到标记手数", true);
            }
        }
    }
}
