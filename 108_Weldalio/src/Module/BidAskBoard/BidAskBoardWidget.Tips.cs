/*
 * Switches which bid and ask panels are shown and fills the tip controls with single-entry
 * figures. The two three-tip methods mirror each other: each fully expands one side, while the
 * other side follows its own shrink flag unless IsKCBSecurity accepts the current security, in
 * which case both sides show expanded. The methods read current_SingleLetter_Price,
 * SingleLetter_ClosingColume, SingleLetter_OutStanding_Shares and LowerTransactionCount at call
 * time and only format them. New values therefore appear only after another call. Small enums for
 * count display, sort order, image corner and arithmetic operation are declared alongside.
 */
using Client.Common;
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Data;
using Weldalio.Sdk.ModuleModel;
using module;
using module.reactive;
using System;
using System.Windows;
using System.Windows.Controls;
using module.data;
using module.auth;
using Modules.LevelTwo;
using Modules.LevelTwoExtend;
using Modules.Trade.Extend;
using Client.Core.Toolkit;
using System.Text;
using System.Windows.Controls.Primitives;

namespace Module.BidAskBoard
{
    /// <summary>
    /// BidAskBoardWidget 的用户界面逻辑：买一到买五和卖一到卖五盘口行情
    /// </summary>
    public partial class BidAskBoardWidget : Widget,ISecuritySettable,ISetFields,IItemsCountSettable,ITradeInterface,IResizeWidth,IWeekEventListenerNode
    {
        private sealed partial class aky
        {
            /// <summary>
            /// 展开买盘，按收缩状态显示卖盘，并刷新卖盘单笔提示
            /// </summary>
            internal void show_ask_three_tips()
            {
                // Collapse the bid left image and shrink panel and show bid_panel, so the bid side
                // always ends up expanded, whatever its shrink flag says.
                hfa.bid_LeftImage.Visibility = Visibility.Collapsed;
                hfa.BidShirinkPanel.Visibility = Visibility.Collapsed;
                hfa.bid_panel.Visibility = Visibility.Visible;
                // When IsKCBSecurity accepts the security, the ask side is forced fully open and
                // IsAskShinkPanelVisible is ignored.
                if (SecurityToBlock.instance.IsKCBSecurity(hfa._security))
                {
                    hfa.ShirinkPanel.Visibility = Visibility.Collapsed;
                    hfa.ask_LeftImage.Visibility = Visibility.Collapsed;
                    hfa.ask_panel.Visibility = Visibility.Visible;
                }
                else
                {
                    // A true IsAskShinkPanelVisible shows only ShirinkPanel and collapses
                    // ask_panel and ask_LeftImage; false gives the reverse. Keep all three
                    // assignments in step so exactly one of the panel and the shrink panel is
                    // visible.
                    hfa.ask_panel.Visibility = hfa.IsAskShinkPanelVisible ? Visibility.Collapsed : Visibility.Visible;
                    hfa.ShirinkPanel.Visibility = hfa.IsAskShinkPanelVisible ? Visibility.Visible : Visibility.Collapsed;
                    hfa.ask_LeftImage.Visibility = hfa.IsAskShinkPanelVisible ? Visibility.Collapsed : Visibility.Visible;
                }

                // One Normal brush is fetched once and shared by all three tips.
                var tip_brush = FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal);
                // The price is formatted as a plain double with no security context. Volume and
                // shares are passed as strings through ToString and formatted against _security
                // and dic.
                hfa.lbl_second_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(current_SingleLetter_Price), null);
                ContentControlExtension.SetForegroundKey(hfa.lbl_second_Three_Tip, tip_brush);
                hfa.lbl_third_Three_Tip.Content = FieldTextConverter.Convert(hfa._security, null, SingleLetter_ClosingColume.ToString(), FieldValueFormat.Volume, dic);
                ContentControlExtension.SetForegroundKey(hfa.lbl_third_Three_Tip, tip_brush);
                hfa.lbl_Forth_Three_Tip.Content = FieldTextConverter.Convert(hfa._security, null, SingleLetter_OutStanding_Shares.ToString(), FieldValueFormat.Shares, dic);
                ContentControlExtension.SetForegroundKey(hfa.lbl_Forth_Three_Tip, tip_brush);
            }

            /// <summary>
            /// 刷新买盘成交笔数提示
            /// </summary>
            internal void show_bid_fifth_tip()
            {
                // The count is formatted as a double, like the price tip, and drawn with the
                // Normal brush.
                hfa.Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(LowerTransactionCount), null);
                ContentControlExtension.SetForegroundKey(hfa.Bidlbl_Fifth_Three_Tip, FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
            }

            /// <summary>
            /// 展开卖盘，按收缩状态显示买盘，并刷新买盘单笔提示
            /// </summary>
            internal void show_bid_three_tips()
            {
                // Mirror of show_ask_three_tips with the sides swapped: the ask side is always
                // expanded here.
                hfa.ask_LeftImage.Visibility = Visibility.Collapsed;
                hfa.ShirinkPanel.Visibility = Visibility.Collapsed;
                hfa.ask_panel.Visibility = Visibility.Visible;
                if (SecurityToBlock.instance.IsKCBSecurity(hfa._security))
                {
                    hfa.BidShirinkPanel.Visibility = Visibility.Collapsed;
                    hfa.bid_LeftImage.Visibility = Visibility.Collapsed;
                    hfa.bid_panel.Visibility = Visibility.Visible;
                }
                else
                {
                    // Same rule as the ask side, driven by IsBidShinkPanelVisible: true shows only
                    // BidShirinkPanel, false shows bid_panel and bid_LeftImage.
                    hfa.bid_panel.Visibility = hfa.IsBidShinkPanelVisible ? Visibility.Collapsed : Visibility.Visible;
                    hfa.BidShirinkPanel.Visibility = hfa.IsBidShinkPanelVisible ? Visibility.Visible : Visibility.Collapsed;
                    hfa.bid_LeftImage.Visibility = hfa.IsBidShinkPanelVisible ? Visibility.Collapsed : Visibility.Visible;
                }

                var tip_brush = FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal);
                // These are the same three values the ask method writes, placed on the Bidlbl_
                // controls, so both sides show identical single-entry figures.
                hfa.Bidlbl_second_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, new FieldValue(current_SingleLetter_Price), null);
                ContentControlExtension.SetForegroundKey(hfa.Bidlbl_second_Three_Tip, tip_brush);
                hfa.Bidlbl_third_Three_Tip.Content = FieldTextConverter.Convert(hfa._security, null, SingleLetter_ClosingColume.ToString(), FieldValueFormat.Volume, dic);
                ContentControlExtension.SetForegroundKey(hfa.Bidlbl_third_Three_Tip, tip_brush);
                hfa.Bidlbl_Forth_Three_Tip.Content = FieldTextConverter.Convert(hfa._security, null, SingleLetter_OutStanding_Shares.ToString(), FieldValueFormat.Shares, dic);
                ContentControlExtension.SetForegroundKey(hfa.Bidlbl_Forth_Three_Tip, tip_brush);
            }
        }

        public enum bid_count_show_type
        {
            hand,
            money,
            money_with_yuan
        }
        public enum index_sorting
        {
            ascending,
            discending
        }
    }

    public enum ImageType
    {
        UpperRight,
        UpperLeft,
        LowerRight,
        LowerLeft
    }

    /// <summary>
    /// Declared at namespace level, outside the widget, so other code can name it without the
    /// widget type as a prefix.
    /// </summary>
    public enum operaType
    {
        Add,
        Minus,
        Ride,
        Division
    }
}
