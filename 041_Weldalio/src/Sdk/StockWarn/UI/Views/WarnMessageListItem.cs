/*
 * Shows one warning message as a row: its text on the left and its trigger time on the right. The
 * text is cut with an ellipsis at 420 wide and shown whole in a tooltip when cut. Read and unread
 * messages differ only in foreground brush. A click marks an unread message read, first locally
 * and then through the warn service, and a double-click also opens the quotation page for the
 * message's security.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brushes = System.Windows.Media.Brushes;
using EventManager = System.Windows.EventManager;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Sdk.StockWarn.UI.Views;

/// <summary>
/// 预警消息列表项
/// </summary>
public class WarnMessageListItem : DockPanel
{
    /// <summary>
    /// TrimWidth serves both as the text's fixed width and as the tooltip threshold, so the two
    /// stay in step.
    /// </summary>
    private const double TrimWidth = 420;

    public WarnMessageItem Data { get; }

    private readonly TextBlock _time;
    private readonly TextBlock _text;

    public WarnMessageListItem(WarnMessageItem data)
    {
        _time = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(6, 4, 6, 4),
                    IsEnabled = false
                };
        _text = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(-4, 4, 6, 4),
                    IsEnabled = false,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Width = TrimWidth
                };

        Focusable = true;
        Data = data;
        DataSet();
        ReadSet();

        LastChildFill = false;
        // The time is docked right first, so it keeps the right edge while the text takes the
        // space to its left.
        this.AddChild(_time, dock: Dock.Right);
        this.AddChild(_text);

        // The tooltip is set only when the measured text is wider than TrimWidth.
        if (IsTextTrimmed(_text.Text))
            ToolTip = _text.Text;

        PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
    }

    #region 数据设置

    public void DataSet()
    {
        _time.Text = Data.TouchTime;
        _text.Text = Languages.GetCurrentLanguageText(Data.TouchText, true);
    }

    internal void ReadSet()
    {
        // Read messages use the C2 brush and unread ones C1, applied to both texts.
        var colorKey = Data.IsRead ? "Brush.C2" : "Brush.C1";
        _time.SetForegroundKey(colorKey);
        _text.SetForegroundKey(colorKey);
    }

    private bool IsTextTrimmed(string text)
    {
        var richWidth = Fonts.MakeFormattedText(text, brush: Brushes.White, Fonts.Normal).Width;
        return richWidth > TrimWidth;
    }

    #endregion

    #region 事件处理

    private async void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click navigates, and its first click has already marked the message read,
            // so the second click stops after the jump.
            if (e.ClickCount >= 2)
            {
                GoToQuotationPage(Data.Security);
            }

            if (Data.IsRead)
            {
                return;
            }

            // IsRead and the colors change before the service call is awaited; an already read
            // message makes no further call.
            Data.IsRead = true;
            ReadSet();
            await StockWarnModule.Warn.MarkReadAsync(Data);
        }

        /// <summary>
        /// 跳转到行情页面, 指定了证券的话就是这个证券
        /// </summary>
        /// <param name="security"></param>
        [SuppressMessage("Minor Code Smell", "S2325:Methods and properties that don't access instance data should be static:Methods and properties that don't access instance data should be static", Justification = "<挂起>")]
        private static void GoToQuotationPage(Security security)
        {
            // A null or bad security ends the jump before any page change.
            if (Security.IsNullOrBad(security))
            {
                return;
            }

            // args 指定了跳转的代码
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs { new_security = security };

            // 跳转到行情首页中，再 route
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

            // 广播写入页面指令
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
        }

        #endregion
}
