/*
 * Builds one row of the warning-rule list. The row shows the rule's condition, trigger-mode and
 * push-frequency texts, with icon buttons docked on the right for switching the enabled state,
 * deleting, editing and, for remote rules, a cloud marker. The constructor fills the three texts
 * from the rule. It then lays them out by measuring their rendered width against 440: the first
 * part that does not fit is cut with an ellipsis, and the full text moves into the row tooltip.
 * Clicks on the icons call the StockWarnModule.Warn service or open the edit window, and a
 * double-click on the row jumps to the quotation page for the rule's security.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Brushes = System.Windows.Media.Brushes;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.StockWarn.UI.Views;

/// <summary>
/// 预警列表项
/// </summary>
public class StockWarnListItem : DockPanel
{
    private readonly WarnRule _rule;

    /// <summary>
    /// 预警条件文本
    /// </summary>
    private readonly TextBlock _warnConditionText;
    /// <summary>
    /// The frequency text stays empty when the rule has no push frequency, and that emptiness
    /// decides whether a third part is laid out at all.
    /// </summary>
    private readonly TextBlock _warnTriggerModeText;
    private readonly TextBlock _warnFrequencyText;

    /// <summary>
    /// 删除按钮
    /// </summary>
    private readonly Label _deleteButton;

    /// <summary>
    /// 修改按钮
    /// </summary>
    private readonly Label _modifyButton;

    private readonly Label _cloudIcon;// 云端类型图标

    /// <summary>
    /// 停用、启用按钮
    /// </summary>
    private readonly Label _enableIcon;
    /// <summary>
    /// Only one of these two icons is visible at a time: _disableIcon while the rule is enabled,
    /// _enableIcon while it is disabled. Clicking the visible one swaps them and sends the new
    /// state to the service.
    /// </summary>
    private readonly Label _disableIcon;

    public StockWarnListItem(WarnRule rule)
    {
        // The condition text starts with room for 440 plus 32; MakeToolTip narrows it to exactly
        // 440 when the condition alone is too wide.
        _warnConditionText = new TextBlock
                             {
                                 VerticalAlignment = VerticalAlignment.Center,
                                 Margin = new Thickness(-4, 4, 6, 4),
                                 IsEnabled = false,
                                 MaxWidth = 440 + 32
                             };
        _warnTriggerModeText = new TextBlock
                               {
                                   VerticalAlignment = VerticalAlignment.Center,
                                   Margin = new Thickness(6, 4, 6, 4),
                                   IsEnabled = false
                               };
        _warnFrequencyText = new TextBlock
                             {
                                 VerticalAlignment = VerticalAlignment.Center,
                                 Margin = new Thickness(6, 4, 6, 4),
                                 IsEnabled = false
                             };

        _deleteButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Delete", false);
        _modifyButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Edit", false);
        _cloudIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Cloud", false);
        _enableIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Disable", false);
        _disableIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Enable", true);

        Focusable = true;
        _rule = rule;
        LastChildFill = false;

        // DataSet must run before MakeToolTip, because every layout decision measures the texts it
        // fills in, and the frequency check relies on the text staying empty for None.
        DataSet();
        var isRemote = rule.Source == WarnSource.Remote;
        MakeToolTip(!string.IsNullOrEmpty(_warnFrequencyText.Text));

        // 先添加按钮（LastChildFill = false，按钮从右侧依次排列）
        this.AddChild(_enableIcon, dock: Dock.Right);
        // Right-docked children stack inward from the right edge in the order added, so the state
        // icons sit outermost, then delete, then edit, then the cloud icon if present.
        this.AddChild(_disableIcon, dock: Dock.Right);
        this.AddChild(_deleteButton, dock: Dock.Right);
        this.AddChild(_modifyButton, dock: Dock.Right);

        if (isRemote)
        {
            // The cloud icon is added only for remote rules and, being added last, sits innermost,
            // left of the edit button.
            _cloudIcon.ToolTip = Languages.GetCurrentLanguageText("云预警", true);
            this.AddChild(_cloudIcon, dock: Dock.Right);
        }

        // 停用、启用按钮
        _enableIcon.Visibility = Visibility.Hidden;
        // Both state icons start Hidden rather than Collapsed, so each keeps its slot and the
        // other buttons do not move when the state toggles.
        _disableIcon.Visibility = Visibility.Hidden;

        // 根据规则状态设置初始可见性
        if (rule.Enabled)
        {
            _disableIcon.Visibility = Visibility.Visible;
        }
        else
        {
            _enableIcon.Visibility = Visibility.Visible;
        }

        _enableIcon.Cursor = Cursors.Hand;
        _disableIcon.Cursor = Cursors.Hand;
        _deleteButton.Cursor = Cursors.Hand;
        _modifyButton.Cursor = Cursors.Hand;

        // These tooltips name the current state, not the click's action: the icon shown for a
        // disabled rule reads as stopped, the one for an enabled rule as running.
        _enableIcon.ToolTip = Languages.GetCurrentLanguageText("停用中", true);
        _disableIcon.ToolTip = Languages.GetCurrentLanguageText("启用中", true);
        _deleteButton.ToolTip = Languages.GetCurrentLanguageText("删除", true);
        _modifyButton.ToolTip = Languages.GetCurrentLanguageText("修改", true);

        MouseLeftButtonDown += StockWarnListItem_MouseLeftButtonDown;

        _deleteButton.PreviewMouseLeftButtonDown += async (sender, e) =>
        {
            // Handling the preview event also marks the paired bubbling MouseLeftButtonDown as
            // handled, so a click on an icon never reaches the row's double-click navigation.
            e.Handled = true;
            // Only the rule id goes to the service; this row does not remove itself here.
            await StockWarnModule.Warn.RemoveRuleAsync(_rule.Id);
        };

        _modifyButton.PreviewMouseLeftButtonDown += (sender, e) =>
        {
            e.Handled = true;
            // The window opens on the Create tab, but with EditRule set to this rule and the
            // window's security taken from it.
            var request = new WarnWindowRequest
                          {
                              Security = _rule.Security,
                              Tab = WarnWindowTab.Create,
                              EditRule = _rule
                          };
            StockWarnModule.ShowWindow(request);
        };

        // 点击停用按钮
        _enableIcon.PreviewMouseLeftButtonDown += async (sender, e) =>
        {
            e.Handled = true;
            // The icons swap before the service call is awaited, so the row shows the new state at
            // once.
            _disableIcon.Visibility = Visibility.Visible;
            _enableIcon.Visibility = Visibility.Hidden;
            await StockWarnModule.Warn.SetRuleEnabledAsync(_rule.Id, enabled: true);
        };

        // 点击启用按钮
        _disableIcon.PreviewMouseLeftButtonDown += async (sender, e) =>
        {
            e.Handled = true;
            _enableIcon.Visibility = Visibility.Visible;
            _disableIcon.Visibility = Visibility.Hidden;
            await StockWarnModule.Warn.SetRuleEnabledAsync(_rule.Id, enabled: false);
        };
    }

    private void StockWarnListItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A ClickCount of two or more marks a double-click; single clicks on the row do nothing
        // here.
        if (e.ClickCount >= 2)
        {
            // A null or bad security ends the handler before any page change.
            if (Security.IsNullOrBad(_rule.Security))
            {
                return;
            }

            // args 指定了跳转的代码
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs { new_security = _rule.Security };

            // 跳转到行情首页中，再 route
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

            // 广播写入页面指令
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }
    }

    #region 数据设置

    /// <summary>
    /// Fills the three texts from _rule; the layout and tooltip built later depend on these values.
    /// </summary>
    private void DataSet()
    {
        _warnConditionText.Text = GetWarnConditionText(_rule);
        _warnTriggerModeText.Text = GetTriggerModeText(_rule.TriggerMode);
        // With frequency None the frequency text stays empty, and the row shows no frequency.
        if (_rule.Frequency != WarnPushFrequency.None)
        {
            _warnFrequencyText.Text = GetFrequencyText(_rule.Frequency);
        }
    }

    /// <summary>
    /// 获取预警条件文本
    /// </summary>
    /// <param name="rule"></param>
    /// <returns></returns>
    private static string GetWarnConditionText(WarnRule rule)
    {
        // Joins the non-empty index texts of all conditions with " | ", so texts "A", "" and "B"
        // give "A | B". If none is left, the local comment is used, or an empty string when there
        // is no local meta.
        var conditionText = string.Join(" | ", rule.Conditions.Select(c => c.IndexText).Where(t => !string.IsNullOrEmpty(t)));
        return string.IsNullOrEmpty(conditionText) ? rule.LocalMeta?.Comment ?? string.Empty : conditionText;
    }

    /// <summary>
    /// 获取预警方式文本
    /// </summary>
    /// <param name="triggerMode"></param>
    /// <returns></returns>
    private static string GetTriggerModeText(int triggerMode)
    {
        StringBuilder sb = new StringBuilder();
        // triggerMode is read as a bit set: 0x01 adds the PopWindow text, 0x02 the Alert text and
        // 0x08 the ContinuousMonit text; other bits add nothing.
        if ((triggerMode & 0x01) == 0x01)
        {
            sb.Append("+").Append(Strings["Warn.WarnMode.PopWindow"]);
        }

        if ((triggerMode & 0x02) == 0x02)
        {
            sb.Append("+").Append(Strings["Warn.WarnMode.Alert"]);
        }

        if ((triggerMode & 0x08) == 0x08)
        {
            sb.Append("+").Append(Strings["Warn.WarnMode.ContinuousMonit"]);
        }

        // Each part is prefixed with "+" and the first character is then dropped, so mode 3 gives
        // PopWindow+Alert. A mode with none of the three bits, such as 0 or 4, gives "--".
        return sb.Length > 0 ? sb.ToString(1, sb.Length - 1) : "--";
    }

    /// <summary>
    /// 获取推送频率文本
    /// </summary>
    /// <param name="frequency"></param>
    /// <returns></returns>
    private static string GetFrequencyText(WarnPushFrequency frequency)
    {
        // Maps the three known frequencies to localized labels; any other value yields "--".
        switch (frequency)
        {
            case WarnPushFrequency.DeleteIfTrigger:
            {
                return Languages.GetCurrentLanguageText("提醒后删除", true);
            }
            case WarnPushFrequency.DisableIfTrigger:
            {
                return Languages.GetCurrentLanguageText("提醒后停用", true);
            }
            case WarnPushFrequency.Daily:
            {
                return Languages.GetCurrentLanguageText("每日一次", true);
            }
            default:
            {
                return "--";
            }
        }
    }

    #endregion

    #region 工具提示

    /// <summary>
    /// 初始化工具提示
    /// </summary>
    private void MakeToolTip(bool showFrequency)
    {
        // These are the two tooltip candidates: condition plus trigger mode, and the same plus
        // frequency. A tooltip is set only in the branches where something is cut.
        string warnConditionText = _warnConditionText.Text + " | " + _warnTriggerModeText.Text;
        string warnConditionAndFrequencyText = _warnConditionText.Text + " | " + _warnTriggerModeText.Text + " | " + _warnFrequencyText.Text;
        // Without a frequency the row has at most two parts. The checks run from the shortest
        // prefix outward, and the first one wider than 440 decides which part gets the ellipsis.
        // Parts after that one are left out of the row and appear only in the tooltip.
        if (!showFrequency)
        {
            // If the condition alone is too wide, only the condition is shown, capped at 440, and
            // the trigger mode is dropped from the row.
            if (IsTextTrimmed(_warnConditionText.Text))
            {
                // 条件文本截断
                this.AddChild(_warnConditionText);
                _warnConditionText.TextTrimming = TextTrimming.CharacterEllipsis;
                _warnConditionText.MaxWidth = 440;
                ToolTip = warnConditionText;
            }
            else if (IsTextTrimmed(warnConditionText))
            {
                // 预警方式截断
                this.AddChild(_warnConditionText);
                this.AddChild(new StockWarnSplitLine());
                this.AddChild(_warnTriggerModeText);
                _warnTriggerModeText.TextTrimming = TextTrimming.CharacterEllipsis;
                // The trigger text gets what is left of 440 after the condition plus " |". A
                // prefix measured at 300 leaves 140; a wider one than 440 leaves 0. The estimate
                // measures text separators in place of the split-line controls and margins.
                var richWidth = Fonts.MakeFormattedText(_warnConditionText.Text + " |", brush: Brushes.White, Fonts.Normal).Width;
                _warnTriggerModeText.MaxWidth = 440 - richWidth > 0 ? 440 - richWidth : 0;
                ToolTip = warnConditionText;
            }
            else
            {
                // 正常显示
                this.AddChild(_warnConditionText);
                this.AddChild(new StockWarnSplitLine());
                this.AddChild(_warnTriggerModeText);
            }

            // Returning here keeps the three-part branches below from adding the same children
            // again.
            return;
        }

        // This is the same cascade with a third stage for the frequency text, and every cut branch
        // uses the three-part tooltip.
        if (IsTextTrimmed(_warnConditionText.Text))
        {
            // 条件文本截断
            this.AddChild(_warnConditionText);
            _warnConditionText.TextTrimming = TextTrimming.CharacterEllipsis;
            _warnConditionText.MaxWidth = 440;
            ToolTip = warnConditionAndFrequencyText;
        }
        else if (IsTextTrimmed(warnConditionText))
        {
            // 预警方式截断
            this.AddChild(_warnConditionText);
            this.AddChild(new StockWarnSplitLine());
            this.AddChild(_warnTriggerModeText);
            _warnTriggerModeText.TextTrimming = TextTrimming.CharacterEllipsis;
            var richWidth = Fonts.MakeFormattedText(_warnConditionText.Text + " |", brush: Brushes.White, Fonts.Normal).Width;
            _warnTriggerModeText.MaxWidth = 440 - richWidth > 0 ? 440 - richWidth : 0;
            ToolTip = warnConditionAndFrequencyText;
        }
        else if (IsTextTrimmed(warnConditionAndFrequencyText))
        {
            // 频率文本截断
            this.AddChild(_warnConditionText);
            this.AddChild(new StockWarnSplitLine());
            this.AddChild(_warnTriggerModeText);
            this.AddChild(new StockWarnSplitLine());
            this.AddChild(_warnFrequencyText);
            _warnFrequencyText.TextTrimming = TextTrimming.CharacterEllipsis;
            // The frequency's room is 440 less the measured width of condition, " | ", trigger
            // mode and " |", clamped at 0.
            var richWidth = Fonts.MakeFormattedText(_warnConditionText.Text + " | " + _warnTriggerModeText.Text + " |", brush: Brushes.White, Fonts.Normal).Width;
            _warnFrequencyText.MaxWidth = 440 - richWidth > 0 ? 440 - richWidth : 0;
            ToolTip = warnConditionAndFrequencyText;
        }
        else
        {
            // 正常显示
            this.AddChild(_warnConditionText);
            this.AddChild(new StockWarnSplitLine());
            this.AddChild(_warnTriggerModeText);
            this.AddChild(new StockWarnSplitLine());
            this.AddChild(_warnFrequencyText);
        }
    }

    private static bool IsTextTrimmed(string text, int maxWidth = 440)
    {
        // Measures the text with the theme's normal font; a width above maxWidth, 440 unless
        // given, counts as too wide.
        var richWidth = Fonts.MakeFormattedText(text, brush: Brushes.White, Fonts.Normal).Width;
        return richWidth > maxWidth;
    }

    #endregion
}
