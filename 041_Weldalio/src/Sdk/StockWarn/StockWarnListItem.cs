/*
 * Builds the stock alert list UI: each security gets a bordered block with a header (name, code
 * and a delete-all icon) above a ListBox of alert rows, and each row shows the condition, the
 * trigger mode and, for cloud alerts, the frequency, next to edit, delete and on/off icons.
 * WarnSecurityListData groups one security's StockWarnListData entries, and a row is built from
 * each entry. Clicks go to the WarnController and CloudWarnController singletons. Removing an
 * alert clears its controller data, then its local or cloud storage, then its UI, then raises
 * WarnTriggered and refreshes the counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Warn;
using ImageType = Weldalio.Context.Misc.ImageType;
using WarnType = Weldalio.Sdk.Warn.WarnCondType;
using StockWarnSecurityTag = Weldalio.Sdk.StockWarn.UI.Views.StockWarnSecurityTag;
using StockWarnSplitLine = Weldalio.Sdk.StockWarn.UI.StockWarnSplitLine;
using StockWarnIconLabel = Weldalio.Sdk.StockWarn.UI.StockWarnIconLabel;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;

namespace Weldalio.Sdk.StockWarn
{
    /// <summary>
    /// One alert row; LastChildFill is false so no child stretches, text is docked left and icons
    /// right, each at its measured width.
    /// </summary>
    internal class StockWarnListItem : DockPanel
    {
        /// <summary>
        /// Kept for the click handlers, which pass it back to the controllers after construction.
        /// </summary>
        readonly StockWarnListData Data;
        /// <summary>
        /// MaxWidth 472 is the starting limit; MakeToolTip lowers it to 440 only when the condition
        /// alone is too wide.
        /// </summary>
        private readonly TextBlock warnConditionText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(-4, 4, 6, 4), IsEnabled = false, MaxWidth = 472 };   //显示预警条件（字符串）
        private readonly TextBlock warnTriggerModeText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 6, 4), IsEnabled = false };                //显示预解触发方式（字符串）
        private readonly TextBlock warnFrequencyText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 4, 6, 4), IsEnabled = false };                  //显示预警频率（字符串）
        readonly Label deleteButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Delete", false);     //删除预警按钮
        readonly Label modifyButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Edit", false);       //修改预警按钮
        readonly Label cloudIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Cloud", false);         //云预警图标
        /// <summary>
        /// Shown while the alert is off (WarnStatus false); clicking it switches the alert on, and
        /// its tooltip reads "停用中".
        /// </summary>
        readonly Label EnableIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Disable", false);      //启用图标
        /// <summary>
        /// Shown while the alert is on; clicking it switches the alert off.
        /// </summary>
        readonly Label DisableIcon = new StockWarnIconLabel("DrawingGroup.StockWarn.Enable", true);       //停用图标
        public StockWarnListItem(StockWarnListData warndata)
        {
            Focusable = true;
            Data = warndata;

            // Must run before MakeToolTip, which measures the texts this fills in.
            DataSet();

            LastChildFill = false;
            MakeToolTip(warndata.IsCloudWarn);

            // With Dock.Right the first child added sits rightmost, so the order is on/off slots,
            // delete, edit, then the cloud icon furthest left.
            this.AddChild(EnableIcon, Dock.Right);
            this.AddChild(DisableIcon, Dock.Right);
            this.AddChild(deleteButton, Dock.Right);
            this.AddChild(modifyButton, Dock.Right);

            //将预警列表双击转跳入该股页面
            this.MouseLeftButtonDown += StockWarnListItem_PreviewMouseLeftButtonDown;

            if (warndata.IsCloudWarn)
            {
                cloudIcon.ToolTip = "云预警";
                this.AddChild(cloudIcon, Dock.Right);
            }


            // Both start Hidden, not Collapsed, so each keeps its layout slot and toggling never
            // shifts the other icons.
            EnableIcon.Visibility = Visibility.Hidden;
            DisableIcon.Visibility = Visibility.Hidden;
            if (warndata.WarnStatus)
                DisableIcon.Visibility = Visibility.Visible;
            else
                EnableIcon.Visibility = Visibility.Visible;
            this.EnableIcon.Cursor = Cursors.Hand;
            this.DisableIcon.Cursor = Cursors.Hand;
            this.deleteButton.Cursor = Cursors.Hand;
            this.modifyButton.Cursor = Cursors.Hand;

            this.EnableIcon.ToolTip = "停用中";
            this.DisableIcon.ToolTip = "启用中";
            this.deleteButton.ToolTip = "删除";
            this.modifyButton.ToolTip = "修改";

            // Order matters: controller data is removed first, then storage (a one-id cloud batch
            // awaited, or a synchronous local removal), then the row, and only then are listeners
            // notified and counts refreshed.
            deleteButton.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                //移除预警合约数据
                WarnController.Instance.RemoveWarnData(Data);

                if (Data.IsCloudWarn)
                {
                    //异步删除
                    await CloudWarnController.Instance.DeleteBatch(new System.Collections.Generic.List<string>() { Data.DataItemDto.Id });
                }
                else
                {
                    //同步删除
                    WarnController.Instance.RemoveLocalWarn(Data.WarnData);
                }

                // The row was added straight into ListBox.Items, so its parent is that ListBox; if
                // the row is already gone nothing is removed but notification still runs.
                var panel = this.Parent as ListBox;
                if (panel != null && panel.Items.Contains(this))
                {
                    panel.Items.Remove(this);
                    if (panel.Items.Count == 0)
                    {
                        // When the last row goes, the chain ListBox → DockPanel →
                        // StockWarnSecurityListItem matches how StockWarnSecurityListItem nests
                        // its children, and the whole security block is removed.
                        if ((((panel.Parent as DockPanel)?.Parent as StockWarnSecurityListItem)) is StockWarnSecurityListItem item)
                            WarnController.Instance.RemoveSecurityListItemUI(item);
                    }

                }
                // Set before WarnTriggered is raised so the controller carries the security whose
                // icon is being redrawn.
                WarnController.Instance.UpdatingSecurity = Data.Security;
                //触发覆盖标的UI展示
                if (WarnController.Instance.WarnTriggered != null)
                    await Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        WarnController.Instance.WarnTriggered(new AlertEventArgs(Data.Security, ImageType.WarnIcon));
                    }));
                WarnController.Instance.ReFreshAllTypeWarnListCountMethod();
            };
            modifyButton.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Passes the click to WeldalioBratenor.SendActionNew with fixed arguments before
                // the controller switches to editing this alert.
                WeldalioBratenor.Current.SendActionNew(25187, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "股票预警", "预警列表.修改");
                WarnController.Instance.ChangeIntoModifyMode(Data);
            };
            EnableIcon.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                // The icons swap before the await, so the row shows the new state at once whatever
                // ChangeWarnStatus takes.
                DisableIcon.Visibility = Visibility.Visible;
                EnableIcon.Visibility = Visibility.Hidden;
                await WarnController.Instance.ChangeWarnStatus(Data, true);
                e.Handled = true;
                WarnController.Instance.ReFreshTitleBarAlert();
            };
            DisableIcon.PreviewMouseLeftButtonDown += async (sender, e) =>
            {
                EnableIcon.Visibility = Visibility.Visible;
                DisableIcon.Visibility = Visibility.Hidden;
                await WarnController.Instance.ChangeWarnStatus(Data, false);
                e.Handled = true;
                WarnController.Instance.ReFreshTitleBarAlert();
            };

        }

        /// <summary>
        /// Picks how much of the row text to show by measuring it against 440 units, and sets a
        /// tooltip with the full text only when something is cut. For example, with a local alert
        /// whose condition measures 300 and condition plus trigger 500, the second branch runs; if
        /// the condition plus " |" measures 310, the trigger text gets a MaxWidth of 130 and ends
        /// in an ellipsis.
        /// </summary>
        private void MakeToolTip(bool cloudWarn)
        {//展示悬浮框
            var maxWidth = 440;
            // conditionAndTrigger has no frequency and is used for local alerts. withFrequency adds the frequency and is
            // used for cloud alerts.
            var conditionAndTrigger = warnConditionText.Text + " | " + warnTriggerModeText.Text;
            var withFrequency = warnConditionText.Text + " | " + warnTriggerModeText.Text + " | " + warnFrequencyText.Text;

            if (!cloudWarn)
            {
                // Condition alone overflows: only the condition is shown, trimmed, and the trigger
                // mode appears only in the tooltip.
                if (IsTextTrimmed(warnConditionText.Text, maxWidth))//超出
                {
                    //条件:xx >= xx%
                    this.AddChild(warnConditionText, Dock.Left);
                    warnConditionText.TextTrimming = TextTrimming.CharacterEllipsis;//展示...
                    warnConditionText.MaxWidth = maxWidth;
                    ToolTip = conditionAndTrigger;
                }
                else if (IsTextTrimmed(conditionAndTrigger, maxWidth))
                {
                    //条件 | 触发方式:xx
                    this.AddChild(warnConditionText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnTriggerModeText, Dock.Left);
                    warnTriggerModeText.TextTrimming = TextTrimming.CharacterEllipsis;
                    // The prefix is measured with the same font as IsTextTrimmed, so the trigger
                    // text gets whatever is left of 440 after the condition and separator.
                    double width = Weldalio.UI.Theme.Fonts.MakeFormattedText(warnConditionText.Text + " |", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
                    // Clamped at 0 so a prefix wider than 440 gives zero width instead of a
                    // negative MaxWidth.
                    warnTriggerModeText.MaxWidth = maxWidth - width > 0 ? maxWidth - width : 0;
                    ToolTip = conditionAndTrigger;
                }
                else
                {
                    //条件 | 触发方式
                    this.AddChild(warnConditionText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnTriggerModeText, Dock.Left);
                }
            }
            else
            {
                // Cloud rows follow the same steps as local ones with one extra level for the
                // frequency, and any tooltip carries all three parts.
                if (IsTextTrimmed(warnConditionText.Text, maxWidth))//超出
                {
                    //条件:xx >= xx%
                    this.AddChild(warnConditionText, Dock.Left);
                    warnConditionText.TextTrimming = TextTrimming.CharacterEllipsis;//展示...
                    warnConditionText.MaxWidth = maxWidth;
                    ToolTip = withFrequency;
                }
                else if (IsTextTrimmed(conditionAndTrigger, maxWidth))
                {
                    //条件 | 触发方式:xx
                    this.AddChild(warnConditionText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnTriggerModeText, Dock.Left);
                    warnTriggerModeText.TextTrimming = TextTrimming.CharacterEllipsis;
                    double width = Weldalio.UI.Theme.Fonts.MakeFormattedText(warnConditionText.Text + " |", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
                    warnTriggerModeText.MaxWidth = maxWidth - width > 0 ? maxWidth - width : 0;
                    ToolTip = withFrequency;
                }
                else if (IsTextTrimmed(withFrequency, maxWidth))
                {
                    //条件 | 触发方式 | 频率:xx 
                    this.AddChild(warnConditionText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnTriggerModeText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnFrequencyText, Dock.Left);
                    warnFrequencyText.TextTrimming = TextTrimming.CharacterEllipsis;
                    // The reserved width covers both earlier texts and both separators, leaving
                    // the remainder of 440 for the frequency.
                    var width = Weldalio.UI.Theme.Fonts.MakeFormattedText(warnConditionText.Text + " | " + warnTriggerModeText.Text + " |", System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
                    warnFrequencyText.MaxWidth = maxWidth - width > 0 ? maxWidth - width : 0;
                    ToolTip = withFrequency;
                }
                else
                {
                    //条件 | 触发方式 | 频率:xx 
                    this.AddChild(warnConditionText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnTriggerModeText, Dock.Left);
                    this.AddChild(new StockWarnSplitLine(), Dock.Left);
                    this.AddChild(warnFrequencyText, Dock.Left);
                }

            }


        }

        /// <summary>
        /// Attached to the bubbling MouseLeftButtonDown despite its name; the on/off icons set
        /// Handled, so clicks on them are not meant to count here. Every press with ClickCount of 2
        /// or more navigates, so a triple click navigates twice.
        /// </summary>
        private void StockWarnListItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                WarnController.GoToQuotationPage(Data.Security);
            }
        }

        /// <summary>
        /// Fills the three texts from Data: local alerts take TriggerModeText as given, cloud
        /// alerts build it from the push setting.
        /// </summary>
        void DataSet()
        {
            warnConditionText.Text = GetWarnConditionText(Data);
            if (!Data.IsCloudWarn)
                warnTriggerModeText.Text = Data.TriggerModeText;
            else//云预警
            {
                WeldalioWarnPushSettingDto pushDto = Data.DataItemDto.PushSetting.Weldalio;
                List<Domain.Shared.Enum.WeldalioWarnPushType> pushTypeList = new List<Domain.Shared.Enum.WeldalioWarnPushType>();
                // With no push setting or no types the list stays empty, and the trigger text
                // falls back to "--".
                if (pushDto != null && pushDto.Type != null)
                    pushTypeList = pushDto.Type.ToList();
                string PushTypeStr = "";
                if (pushTypeList != null && pushTypeList.Count > 0)
                {
                    // Each type adds a "+"-prefixed label, e.g. Popup and Alarm give "+弹窗+警报",
                    // which Substring(1) turns into "弹窗+警报".
                    if (pushTypeList.Contains(Domain.Shared.Enum.WeldalioWarnPushType.Popup))
                        PushTypeStr += "+弹窗";
                    if (pushTypeList.Contains(Domain.Shared.Enum.WeldalioWarnPushType.Alarm))
                        PushTypeStr += "+警报";
                }

                // With frequency None the frequency text stays empty, so the cloud tooltip ends
                // with a bare " | ".
                if (Data.Frequency != WarnPushFrequency.None)
                    warnFrequencyText.Text = GetFrequencyText(Data.Frequency);

                warnTriggerModeText.Text = !string.IsNullOrEmpty(PushTypeStr) ? PushTypeStr.Substring(1) : "--";
            }
        }

        /// <summary>
        /// Measures the text at the theme's normal font; a width exactly equal to maxWidth counts
        /// as fitting.
        /// </summary>
        bool IsTextTrimmed(string text, int maxWidth)
        {//文本超出预警框
            var width = Weldalio.UI.Theme.Fonts.MakeFormattedText(text, System.Windows.Media.Brushes.White, Weldalio.UI.Theme.Fonts.Normal).Width;
            if (width > maxWidth)
                return true;
            return false;
        }

        /// <summary>
        /// Returns IndexText unchanged; the whole condition string comes from the data.
        /// </summary>
        string GetWarnConditionText(StockWarnListData data)
        {
            return data.IndexText;
        }

        /// <summary>
        /// None and any other value fall to "--", though DataSet only calls this when the frequency
        /// is not None.
        /// </summary>
        string GetFrequencyText(WarnPushFrequency frequencyEnum)
        {
            switch (frequencyEnum)
            {
                case WarnPushFrequency.DeleteIfTrigger:
                    return "提醒后删除";
                case WarnPushFrequency.DisableIfTrigger:
                    return "提醒后停用";
                case WarnPushFrequency.Daily:
                    return "每日一次";
                default:
                    return "--";
            }
        }
    }

    /// <summary>
    /// One security's alerts; StockWarnSingleDataList must be non-null because building the rows
    /// and delete-all both iterate it.
    /// </summary>
    internal class WarnSecurityListData
    {
        public List<StockWarnListData> StockWarnSingleDataList { get; set; }

        public Weldalio.Core.Security Security { get; set; }
        public string Name { get; set; }
        public List<string> NameFirstSpellList { get; set; }
        public StockWarnDataDto DataDto { get; set; } = new StockWarnDataDto();
    }

    /// <summary>
    /// Block for one security: a top border line over a DockPanel with the header and the alert
    /// ListBox; row deletion relies on this Border → DockPanel → ListBox nesting.
    /// </summary>
    internal class StockWarnSecurityListItem : Border
    {
        /// <summary>
        /// 内部面板，包含了标题和预警list，便于单元格调用
        /// </summary>
        internal ListBox itemsPanelListBox;
        private readonly WarnSecurityListData data;
        public StockWarnSecurityListItem(WarnSecurityListData data)
        {
            // Must be set before MakeHeaderPanel runs, which reads data.Name from this field.
            this.data = data;

            var panel = new DockPanel();
            var headerPanel = MakeHeaderPanel(data.Security);

            itemsPanelListBox = MakeItemsPanel(data);//构建listitem

            panel.AddChild(headerPanel, Dock.Top);
            panel.AddChild(itemsPanelListBox, Dock.Top);

            BorderThickness = new Thickness(0, 1, 0, 0);//0 1 0 0
            this.SetBorderBrushKey(BrushKeys.L2);
            Margin = new Thickness(10, 0, 10, 0);//10 0 10 0
            Padding = new Thickness(0, 4, 0, 0);//padding = 0 4 0 0
            Child = panel;
        }

        ListBox MakeItemsPanel(WarnSecurityListData data)
        {
            var itemsPanelListBox = new ListBox
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(-2, 0, 0, 0)
            };

            var itemsPanelDockPanel = itemsPanelListBox;
            foreach (var StockWarnItem in data.StockWarnSingleDataList)
            {
                var warnItem = new StockWarnListItem(StockWarnItem);
                itemsPanelDockPanel.Items.Add(warnItem);//每条warndata的item
            }

            // Each wheel turn over the list raises a fresh MouseWheel event on the ListBox itself
            // with the same delta, so it bubbles from there to the containers above; the original
            // event is not marked handled.
            itemsPanelListBox.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                itemsPanelListBox.RaiseEvent(eventArg);
            };

            itemsPanelListBox.SetBackgroundKey(BrushKeys.F2);
            return itemsPanelListBox;

        }

        /// <summary>
        /// Shared by every block: name first, then full code 12 units to its right, both blue and
        /// unformatted.
        /// </summary>
        internal static readonly List<StockWarnTagLabelConfig> StockWarnSecurityListItemHeaderConfigs
            = new List<StockWarnTagLabelConfig>
            {
                new StockWarnTagLabelConfig(QuoteFields.security_name,  FieldValueColor.Blue, FieldValueFormat.None){Margin=new Thickness(0,0,0,0)},
                new StockWarnTagLabelConfig(QuoteFields.full_code,  FieldValueColor.Blue, FieldValueFormat.None){Margin=new Thickness(12,0,0,0) },
            };

        internal StockWarnSecurityTag StockWarnSecurityListItemHeaderLab { get; private set; }

        private DockPanel MakeHeaderPanel(Weldalio.Core.Security sec)
        {
            var panel = new DockPanel { LastChildFill = false };

            // The displayed name comes from data.Name, not from the security, and the code from
            // sec.Code as text.
            StockWarnSecurityListItemHeaderLab = new StockWarnSecurityTag(sec, StockWarnSecurityListItemHeaderConfigs, false, false, false) { SecurityCode = sec.Code.ToString(), SecurityName = data.Name };
            var deleteAllButton = new StockWarnIconLabel("DrawingGroup.StockWarn.Delete", false);
            deleteAllButton.ToolTip = "删除";
            panel.AddChild(StockWarnSecurityListItemHeaderLab, Dock.Left);
            panel.AddChild(deleteAllButton, Dock.Left);
            // The hand cursor is set on enter and reset on leave rather than fixed once.
            deleteAllButton.MouseEnter += (sender, e) => { deleteAllButton.Cursor = Cursors.Hand; };
            deleteAllButton.MouseLeave += (sender, e) => { deleteAllButton.Cursor = Cursors.Arrow; };
            deleteAllButton.PreviewMouseLeftButtonDown += DeleteAllButtonPreviewMouseLeftButtonDown;

            return panel;
        }

        /// <summary>
        /// Local alerts are removed one by one while cloud ids are collected; controller data and
        /// the whole block are removed before one batch delete is awaited, which may be sent an
        /// empty list. Unlike single-row deletion, the WarnTriggered callback is queued at
        /// Background priority and not awaited, so the count refresh can run before it.
        /// </summary>
        private async void DeleteAllButtonPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //获取列表下所有预警
            var Ids = new List<string>();
            foreach (var item in data.StockWarnSingleDataList)
            {
                if (item.IsCloudWarn)
                    Ids.Add(item.DataItemDto.Id);
                else//同步删除
                    WarnController.Instance.RemoveLocalWarn(item.WarnData);
            }

            // This overload takes the whole security group, not a single alert.
            WarnController.Instance.RemoveWarnData(data);
            WarnController.Instance.RemoveSecurityListItemUI(this);//UI移除该标的item
            await CloudWarnController.Instance.DeleteBatch(Ids);
            //预警ICON标记刷新
            WarnController.Instance.UpdatingSecurity = data.Security;
            if (WarnController.Instance.WarnTriggered != null)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    WarnController.Instance.WarnTriggered(new AlertEventArgs(data.Security, ImageType.WarnIcon));
                }));
            WarnController.Instance.ReFreshAllTypeWarnListCountMethod();
        }
    }

    /// <summary>
    /// Display and storage data for one alert: WarnData is used to remove a local alert, while
    /// DataItemDto gives a cloud alert its delete Id and push setting.
    /// </summary>
    internal class StockWarnListData
    {
        public Weldalio.Core.Security Security { get; internal set; }
        public int CondId { get; internal set; }  //1涨/2跌/3涨幅/4跌幅/5价格》X/6价格《X/7价格》前收X%/8价格《前收X%
        public string IndexText { get; internal set; }           //预警触发条件

        /// <summary>
        /// Defaults to None, which leaves a cloud row's frequency text empty.
        /// </summary>
        internal WarnPushFrequency Frequency { get; set; } = WarnPushFrequency.None;

        /// <summary>
        /// 云预警标记
        /// </summary>
        public bool IsCloudWarn { get; internal set; }          //是否云预警，标记下数据
        /// <summary>
        /// 预警触发方式
        /// </summary>
        public string TriggerModeText { get; internal set; }
        /// <summary>
        /// True means the alert is on, which shows DisableIcon in the row.
        /// </summary>
        public bool WarnStatus { get; internal set; }           //预警开关
        internal WarnType WarnType { get; set; }
        internal string Name { get; set; }
        internal WarnData WarnData { get; set; }                //Item对应的数据
        public StockWarnSettingDto DataItemDto { get; internal set; }
    }
}
