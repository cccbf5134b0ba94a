/*
 * Methods of the nested cv part that switch between the board's ask and bid panels and fill one
 * side's tip labels with a single-trade price, a closing volume and an outstanding share count.
 * All of these use the normal value colour. Showing one side's tips always collapses the other
 * side's left image and shrink panel and makes the other side's panel visible. The showing side's
 * own panel, shrink panel and left image depend on that side's shrink flag and on
 * dgy.IsMultiStock. The lower transaction count label is filled either with a number or with "--".
 */
using Weldalio.Api.Quotes;
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.BidAskBoard;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 买卖板组件
    /// </summary>
    public partial class NewBidAskBoardWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, Weldalio.Widgets.BidAskBoard.IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial,IBidCountShowTypeSettable,IShieldFunctionSettable
    {
        private sealed partial class cv
        {
            /// <summary>
            /// Example: IsAskShinkPanelVisible is true and IsMultiStock is false, so ask_panel
            /// collapses and ShirinkPanel shows. With IsMultiStock true, ask_panel shows and both
            /// ShirinkPanel and ask_LeftImage collapse.
            /// </summary>
            internal void ShowAskSideTips()
            {
                dgy.bid_LeftImage.Visibility = Visibility.Collapsed;
                dgy.BidShirinkPanel.Visibility = Visibility.Collapsed;
                dgy.bid_panel.Visibility = Visibility.Visible;
                dgy.ask_panel.Visibility = !dgy.IsAskShinkPanelVisible || dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                dgy.ShirinkPanel.Visibility = dgy.IsAskShinkPanelVisible && !dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                dgy.ask_LeftImage.Visibility = !dgy.IsAskShinkPanelVisible && !dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                // The price is formatted as a plain double, while volume and shares go through the
                // security-aware converter with the Volume and Share formats and dic.
                dgy.lbl_second_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, current_SingleLetter_Price, null);
                dgy.lbl_second_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
                dgy.lbl_third_Three_Tip.Content = FieldTextConverter.Convert(dgy._security, null, SingleLetter_ClosingColume.ToString(), FieldValueFormat.Volume, dic);
                dgy.lbl_third_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
                dgy.lbl_Forth_Three_Tip.Content = FieldTextConverter.Convert(dgy._security, null, SingleLetter_OutStanding_Shares.ToString(), FieldValueFormat.Share, dic);
                dgy.lbl_Forth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
            }

            internal void ShowLowerTransactionCount()
            {
                // Fills the same label that ShowEmptyLowerTransactionCount sets to "--", so
                // whichever runs last decides what it shows.
                dgy.Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, LowerTransactionCount, null);
                dgy.Bidlbl_Fifth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
            }

            internal void ShowEmptyLowerTransactionCount()
            {
                dgy.Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.String, "--", null);
                dgy.Bidlbl_Fifth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
            }

            /// <summary>
            /// The mirror image of ShowAskSideTips, driven by IsBidShinkPanelVisible and filling
            /// the Bid-prefixed labels with the same three values.
            /// </summary>
            internal void ShowBidSideTips()
            {
                dgy.ask_LeftImage.Visibility = Visibility.Collapsed;
                dgy.ShirinkPanel.Visibility = Visibility.Collapsed;
                dgy.ask_panel.Visibility = Visibility.Visible;
                dgy.bid_panel.Visibility = !dgy.IsBidShinkPanelVisible || dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                dgy.BidShirinkPanel.Visibility = dgy.IsBidShinkPanelVisible && !dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                dgy.bid_LeftImage.Visibility = !dgy.IsBidShinkPanelVisible && !dgy.IsMultiStock ? Visibility.Visible : Visibility.Collapsed;
                dgy.Bidlbl_second_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Double, current_SingleLetter_Price, null);
                dgy.Bidlbl_second_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
                dgy.Bidlbl_third_Three_Tip.Content = FieldTextConverter.Convert(dgy._security, null, SingleLetter_ClosingColume.ToString(), FieldValueFormat.Volume, dic);
                dgy.Bidlbl_third_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
                dgy.Bidlbl_Forth_Three_Tip.Content = FieldTextConverter.Convert(dgy._security, null, SingleLetter_OutStanding_Shares.ToString(), FieldValueFormat.Share, dic);
                dgy.Bidlbl_Forth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Normal));
            }

            /// <summary>
            /// This and RefreshPanelVisibleAgain both just ask dgy to recompute panel visibility.
            /// </summary>
            internal void RefreshPanelVisible()
            {
                dgy.ControlPanelVisible();
            }

            internal void RefreshPanelVisibleAgain()
            {
                dgy.ControlPanelVisible();
            }
        }
    }
}
