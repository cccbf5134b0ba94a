/*
 * Shows one stock-warning message as a row, with the trigger time docked right and the condition
 * text on the left, dimmed once the message is read. Clicking the row marks it read in the shared
 * WarnController state. It updates the unread counter for local warnings, flags every matching
 * entry in CloudWarnResultDataList and refreshes the list count. When a WarnTriggered handler is
 * set, it also stops the flashing timer once nothing is unread and refreshes the title bar alert.
 * A double click additionally opens the security's quotation page.
 */
using Weldalio.DataModel.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn
{
    internal class WarnMessageListItem : DockPanel
    {
        // 预警时间
        private readonly TextBlock warnTouchTimeText;

        // 预警内容
        private readonly TextBlock warnConditionText;

        public WarnMessageListItem(StockWarnMessageData warnData)
        {
            this.warnTouchTimeText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 4, 6, 4),
                IsEnabled = false
            };
            // Fixed at 420 units wide with ellipsis trimming; IsTextTrimmed compares against this
            // same width to decide on the tooltip.
            this.warnConditionText = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(-4, 4, 2+4, 4),
                IsEnabled = false,
                TextTrimming = TextTrimming.CharacterEllipsis,//以...形式截断行
                Width = 420//限制宽度
            };
            Focusable = true;

            // Data must be assigned before DataSet and ReadSet, which both read it, and the text
            // must be set before IsTextTrimmed measures it.
            this.Data = warnData;
            this.DataSet();
            this.ReadSet();

            // With LastChildFill off, neither text block stretches: the time stays on the right
            // edge and the condition keeps its fixed width on the left.
            LastChildFill = false;
            this.AddChild(warnTouchTimeText, Dock.Right);
            this.AddChild(warnConditionText, Dock.Left);

            if (IsTextTrimmed(warnConditionText.Text))
            {
                ToolTip = warnConditionText.Text;
            }

            this.PreviewMouseLeftButtonDown += StockWarnMessageListItemPreviewMouseLeftButtonDown;
        }

        /// <summary>判断控件文本是否被裁剪 </summary>
        /// <param name="text">控件文本</param>
        private bool IsTextTrimmed(string text)
        {
            // Measures the text in the theme's Normal font; the brush does not affect width. A
            // measured width of 500 exceeds 420, so the tooltip is set.
            var rate = Weldalio.UI.Theme.Fonts.MakeFormattedText(text, System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal);
            return rate.Width > warnConditionText.Width;
        }

        private void StockWarnMessageListItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every click reaches the read-marking below; only a ClickCount of 2 or more also logs
            // the action and navigates.
            if (e.ClickCount >= 2)
            {
                //双击预警消息列表跳详情
                WeldalioBratenor.Current.SendActionNew(25188, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "预警消息.个股分时");
                WarnController.GoToQuotationPage(Data.Security);
            }
            this.ReadSet();

            // Already-read rows stop here, so the counter is decremented at most once per item.
            if (this.Data.IsRead)
                return;
            this.Data.IsRead = true;
            if (!this.Data.IsCloudWarn)
                WarnController.Instance.ResultCount--;
            this.ReadSet();
            // Because && binds tighter than ||, an entry matches in two cases. It is either a
            // cloud warning with the same TouchId, or a local warning with the same time,
            // security, result type and text.
            WarnController.Instance.CloudWarnResultDataList
                .Where(k => k.TouchId == this.Data.TouchId && k.IsCloudWarn
                        || !k.IsCloudWarn && k.TouchTime == this.Data.TouchTime
                        && k.Security == this.Data.Security && k.ResultType == this.Data.ResultType
                        && k.TouchText == this.Data.TouchText)
                .ToList()
                .ForEach(i =>
                {
                    i.IsRead = true;
                });

            WarnController.Instance.RefreshWarnMsgListCount();

            if (WarnController.Instance.WarnTriggered != null)
            {
                // The flashing timer stops only when no entry in the list remains unread. The
                // event and the title bar refresh run either way.
                if (WarnController.Instance.CloudWarnResultDataList.ToList().Find(item => item.IsRead == false) == null)
                {
                    WarnController.Instance.WarnFlashingTimer.Stop();
                }
                WarnController.Instance.WarnTriggered(new AlertEventArgs(Data.Security, Context.Misc.ImageType.TopRed));
                WarnController.Instance.ReFreshTitleBarAlert();
            }
        }

        public void DataSet()
        {
            this.warnTouchTimeText.Text = this.Data.TouchTime.ToString();
            this.warnConditionText.Text = this.Data.TouchText.ToString();
        }

        internal void ReadSet()
        {
            // Read messages use the C2 brush, unread ones C1.
            if (this.Data.IsRead)
            {
                this.warnTouchTimeText.SetForegroundKey(BrushKeys.C2);
                this.warnConditionText.SetForegroundKey(BrushKeys.C2);
            }
            else
            {
                this.warnTouchTimeText.SetForegroundKey(BrushKeys.C1);
                this.warnConditionText.SetForegroundKey(BrushKeys.C1);
            }
        }

        public StockWarnMessageData Data { get; private set; }
    }
}
