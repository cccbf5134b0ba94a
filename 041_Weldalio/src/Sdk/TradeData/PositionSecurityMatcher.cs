namespace Weldalio.Sdk.TradeData
{
    /// <summary>
    /// Rules for pairing a chart's security with a holding of the same code by market.
    /// </summary>
    internal static class PositionSecurityMatcher
    {
        public static bool IsMatch(
            bool isChartHongKong,
            bool isPositionHongKong,
            uint chartParentOldId,
            uint positionParentOldId)
        {
            // Hong Kong status must agree on both sides. Two Hong Kong sides match whatever their
            // parent ids are.
            if (isChartHongKong || isPositionHongKong)
            {
                return isChartHongKong && isPositionHongKong;
            }

            // Preserve the legacy non-HK fallback: only accept a position for the exact
            // same parent market. Other parents are intentionally not matched by accident.
            return chartParentOldId == positionParentOldId;
        }

        public static bool IsPreferredOver(
            bool isChartHongKong,
            uint chartParentOldId,
            uint candidateParentOldId,
            uint incumbentParentOldId)
        {
            if (!isChartHongKong)
            {
                // The non-HK fallback is already constrained by IsMatch to a single parent.
                // Once we reach selection, the incumbent and candidate must share this parent.
                return false;
            }

            // Within Hong Kong, a holding whose parent equals the chart's parent beats one whose
            // parent does not.
            var chartIsPreferred = candidateParentOldId == chartParentOldId;
            var incumbentIsPreferred = incumbentParentOldId == chartParentOldId;

            return chartIsPreferred && !incumbentIsPreferred;
        }

        public static bool HasSamePriority(
            bool isChartHongKong,
            uint chartParentOldId,
            uint candidateParentOldId,
            uint incumbentParentOldId)
        {
            if (!isChartHongKong)
            {
                // The non-HK fallback can only reach this check with the same parent.
                return true;
            }

            // True when both sides equal the chart's parent, or neither does. For example, with
            // chart 5, the pairs (5,5) and (3,4) tie, while (5,3) does not.
            return (candidateParentOldId == chartParentOldId) == (incumbentParentOldId == chartParentOldId);
        }
    }
}
