/*
 * Builds the bid/ask board's layout from a field key, colours prices against the previous close,
 * resets the fifth-level tip labels to "--", and handles realtime quote replies. OnReply stores
 * the previous close in preClose, which GetBrushKey later compares prices against. It then calls
 * change_status_self on the replying thread and queues update_data onto the UI dispatcher under
 * the _syc lock. ClearDetialMark walks map_id_to_rectanges and hides the ellipse markers held
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using System.Windows.Media;

using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.UI.Controls;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode
    {
        private static string TestText = "国国国国国国国";

        public static Brush rise_brush = QuickBrushes.DataRise;
        public static Brush fall_brush = QuickBrushes.DataFall;

        public enum bid_count_show_type
        {
            hand,
            money,
            money_with_yuan,
            // The older name of the count in lots (the menu's unchecked state, 0).
            volume = hand
        }

        public enum index_sorting
        {
            ascending,
            discending,
            // The older name of the order that counts the rows up from 1 (the bid list's).
            SORT_BY_INCREASE = ascending
        }

        /// <summary>
        /// Sets the smallest label font before any branch, so every layout is built with it, and
        /// stores the key. It then picks exactly one layout by exact, case-sensitive match. Any
        /// other value, such as "Level2" or null, falls through to the default layout.
        /// </summary>
        public void SetFields(string Key)
        {
            initLabelFontSize("FontSize.Smallest");
            this._key = Key;

            if (Key == "brief")
            {

                InitBrieftlayout();

                return;
            }
            else if (Key == "level2")
            {

                // The Level-2 and Hong Kong Level-2 layouts get the Level-2 commission ratio and
                // difference fields, while the default layout gets the plain ones. The brief and
                // "smallhepler" layouts take no field list.
                InitLevel2layout(new List<Field> { QuoteField.Level2commission_ratio, QuoteField.Level2commission_difference });

                return;
            }
            else if (Key == "smallhepler")
            { 
                InitMiniApplayout();
                return;
            }
            else if (Key == "HongKongLevel2")
            {
                InitHongKongLevel2Layout(new List<Field> { QuoteField.Level2commission_ratio, QuoteField.Level2commission_difference });
                return;
            }
            else
            {
                InitLDefaultlayout(new List<Field> { QuoteField.commission_ratio, QuoteField.commission_difference });
            }
        }


        private void SetPosition(object sender, RoutedEventArgs e)
        {
            ShowDetial.SetPosition(OffestPoint);
        }

        //清楚所有的标记
        private void ClearDetialMark()
        {

            // Only entries whose Content is an Ellipse are hidden and have their Tag cleared;
            // other entries stay as they are.
            foreach (var item in map_id_to_rectanges)
            {

                var ellipse_rectangle = item.Value.Content as Ellipse;
                if (ellipse_rectangle != null)
                {
                    ellipse_rectangle.Visibility = Visibility.Hidden;
                    ellipse_rectangle.Tag = null;
                }

            }

        }

        /// <summary>
        /// Picks a theme brush key by comparing against preClose. For example, with preClose 10.00,
        /// a price of 10.05 gives "Brush.Rise", 9.95 gives "Brush.Fall", and 10.00 gives
        /// "Brush.TextHighlight".
        /// </summary>
        string GetBrushKey(double price)
        {
            string brushkey = "Brush.TextHighlight";
            if (price > preClose)
            {
                brushkey = "Brush.Rise";
            }
            else if (price < preClose)
            {
                brushkey = "Brush.Fall";
            }
            return brushkey;
        }

        /// <summary>
        /// Set5Money and Reset5Money leave the ask-side tip label in the same state: "--" in the
        /// highlight colour.
        /// </summary>
        private void Set5Money()
        {
            lbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.String, new FieldValue("--"), null);
            (lbl_Fifth_Three_Tip as ContentControl).SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.get_single_brush(FieldValueColor.Highlight));
        }
        private void Reset5Money()
        {
            lbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.String, new FieldValue("--"), null);
            (lbl_Fifth_Three_Tip as ContentControl).SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.get_single_brush(FieldValueColor.Highlight));
        }

        private void ResetBid5Money()
        {
            Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.String, new FieldValue("--"), null);
            (Bidlbl_Fifth_Three_Tip as ContentControl).SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.get_single_brush(FieldValueColor.Highlight));
        }
        /// <summary>
        /// A failed request leaves the bid-side tip in the same "--" highlight state that
        /// ResetBid5Money sets.
        /// </summary>
        private void OnFail(Requestor requestor, FailData data)
        {
            Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.String, new FieldValue("--"), null);
            (Bidlbl_Fifth_Three_Tip as ContentControl).SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.get_single_brush(FieldValueColor.Highlight));
        }

        private void OnReply(Requestor r, ReplyData data)
        {
            RealtimeReplyData reply = data as RealtimeReplyData;
            GC_Timer_Instance.GetInstance().AddNewRequest(r);
            // Only the first entry of the reply's data is used.
            var dic = reply.data.FirstOrDefault();

            if (reply.data.Count == 0)
                return;

            try
            {

                // preClose changes only when the field is present and parses as a double.
                // Otherwise the last known value stays in use for GetBrushKey.
                if (dic.Value.ContainsKey(QuoteField.prev_close))
                {
                    if (dic.Value[QuoteField.prev_close].TryValueAsDouble(out double pc)) preClose = pc;
                }


                // change_status_self runs on the replying thread, before the UI update that is
                // queued below.
                change_status_self(dic.Value);

                // BeginInvoke only queues the update, so OnReply returns before update_data runs.
                // Taking _syc serialises that update with any other code that holds the same lock.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (_syc)
                    {
                        update_data(dic.Value);
                    }
                }));


            }

            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
