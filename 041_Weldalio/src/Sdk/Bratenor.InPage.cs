namespace Weldalio.Sdk
{
    /// <summary>
    /// The shorter in-page forms that the chart group sends its clicks with (108 ChartGroupWidget): a mouse
    /// click on the current page, its names given as the property or extra list.
    /// </summary>
    public partial class WeldalioBratenor
    {
        /// <summary>A click with this id on the current page, named by the property list.</summary>
        public void SendActionInPage(int id, string[] property)
        {
            SendActionInPage(id, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, property ?? new string[0]);
        }

        /// <summary>An action of this id on the current page by the given device and input, named by the extra list.</summary>
        public void SendActionInPage(int id, BratenorInputDevice op_type, BratenorUserInput bratenor_user_input, string[] extra)
        {
            SendActionInPage(id, op_type, bratenor_user_input, BratenorBurying.action, extra ?? new string[0]);
        }
    }

    /// <summary>
    /// The analytics ids of the quotation page's chart actions that the chart group sends by name.
    /// </summary>
    public static class BratenorAction
    {
        public const int QuotationPage_Kcb_Kind_Chart_Enlarge = 458779;
        public const int QuotationPage_Kcb_Kind_Chart_Zoom = 458780;
        public const int QuotationPage_SelectIndicator_MainChart_Indicator = 458781;
        public const int QuotationPage_GuPage_Select_Category = 458782;
    }

    /// <summary>
    /// The analytics page ids that a board sends its in-page actions under (089's new bid/ask board: the drag of
    /// an order sign), after <see cref="BratenorAction"/>'s.
    /// </summary>
    public enum BratenorActionPageIdEntry
    {
        BIDASK_PAGE = 458783,
    }
}
