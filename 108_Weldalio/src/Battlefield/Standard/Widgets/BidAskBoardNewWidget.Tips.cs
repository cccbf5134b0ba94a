/*
 * Resets the ask and bid fifth-level tip labels to a neutral placeholder, builds the widget's
 * default XML configuration, and declares enums for volume display and sort order; activation and
 * deactivation do nothing here.
 */
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System;
using System.Xml.Linq;

namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {
        private static string TestText = "国国国国国国国";

        private void ResetAskFifthTip()
        {
            // The "--" placeholder goes through the Int field converter, so an empty tip is
            // rendered the same way as a formatted numeric value.
            lbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Int, "--", null);
            lbl_Fifth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Indeterminacy));
        }

        private void ResetBidFifthTip()
        {
            // Mirrors the ask reset for the bid side.
            Bidlbl_Fifth_Three_Tip.Content = FieldTextConverter.Convert(FieldDataType.Int, "--", null);
            Bidlbl_Fifth_Three_Tip.SetForegroundKey(FieldColorKeyCoverter.get_single_brush(FieldValueColor.Indeterminacy));
        }

        public override XElement ExportDefaultConfig()
        {
            // The default config has an empty fields attribute, a fixed default security and a
            // title.
            return new XElement(
                "BidAskBoardNewWidget",
                new XAttribute(FieldsKeyString, string.Empty),
                new XAttribute("Security", Security.FromString("USZA300033")),
                new XAttribute("TitleName", "买卖档")
            );
        }

        public override void Activate()
        {
        }

        public override void Deactive()
        {
        }

        public enum bid_count_show_type
        {
            hand,
            /// <summary>
            /// count has the same value as hand (0), so the two compare equal; money is 1 and
            /// money_with_yuan is 2.
            /// </summary>
            count = hand,
            money,
            money_with_yuan
        }

        public enum index_sorting
        {
            ascending,
            discending
        }

    }
}
