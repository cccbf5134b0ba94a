namespace Weldalio.Sdk
{
    /// <summary>
    /// The icon of a chart's buy/sell mark: its drawing and hover drawing keys ("DrawingGroup.B" for buys,
    /// ".S" for sells, ".T" for both on one bar), the side of the point it stands on (isShowUp: under the
    /// point, as a buy) and what the trades were.
    /// </summary>
    public class TradePointDrawingInfo
    {
        public string Drawing_up;
        public string Drawing_down;
        public bool isShowUp;
        public TradeOperateType tradeOperateType;
    }
}
