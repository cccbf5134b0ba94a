/*
 * Static registry that pairs each position line with a trade-condition line drawn on the same
 * element mask, so a hit test on one kind of line can be checked against its partner. Lines are
 * appended through the two Add methods, and each lookup scans newest first for a line whose
 * GetElementMask() equals the caller's. When no partner is found, every hit test returns false.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DataVisualization.Component
{
    public static class LineCollisionResolver
    {
        /// <summary>
        /// Shared by all charts in the process, so the lookups must filter by element mask to avoid
        /// pairing lines from different charts.
        /// </summary>
        static List<PositionLine> _positionLines = new List<PositionLine>();
        static List<TradeConditionLine> _tradeConditionLines = new List<TradeConditionLine>();

        public static void AddPositionLine(PositionLine line)
        {
            _positionLines.Add(line);
        }

        public static void AddTradeConditionLine(TradeConditionLine line)
        {
            _tradeConditionLines.Add(line);
        }

        /// <summary>
        /// This check and the two below it find the trade-condition partner and ask it to hit-test;
        /// without a partner they return false.
        /// </summary>
        public static bool IsPointInEndalriVo(PositionLine line,Point pt)
        {
            TradeConditionLine line_trade = FindAnotherLine(line);
            if (line_trade == null)
            {
                return false;
            }

            return line_trade.IsPointInEndalriVo(pt);
        }
        public static bool IsPointInConditionLine(PositionLine line, Point pt)
        {
            TradeConditionLine line_trade = FindAnotherLine(line);
            if (line_trade == null)
            {
                return false;
            }

            return line_trade.IsPointInConditionLine(pt);
        }

        public static bool IsPointInPriceLine(PositionLine line, Point pt)
        {
            TradeConditionLine line_trade = FindAnotherLine(line);
            if (line_trade == null)
            {
                return false;
            }

            return line_trade.IsPointInPriceLine(pt);
        }

        /// <summary>
        /// Tests run in this order and stop at the first hit, so at most one partner lookup per
        /// test is wasted.
        /// </summary>
        public static bool IsPointInTradeLine(PositionLine line,Point pt)
        {
            return IsPointInEndalriVo(line, pt)
                || IsPointInConditionLine(line, pt)
                || IsPointInPriceLine(line, pt);
        }

        /// <summary>
        /// The reverse lookup: from a trade-condition line to its newest position line on the same
        /// mask.
        /// </summary>
        public static bool IsPointInPositionLine(TradeConditionLine line, Point pt)
        {
            PositionLine line_position = FindAnotherLine(line);
            if (line_position == null)
            {
                return false;
            }

            return line_position.IsPointInPositionLine(pt);
        }

        /// <summary>
        /// Returns the most recently added line on the same mask.
        /// </summary>
        private static TradeConditionLine FindAnotherLine(PositionLine line)
        {
            // Example: lines added for masks M1, M2, M1 in that order; a query from M1 returns the
            // third line, not the first.
            for (int i = _tradeConditionLines.Count - 1; i >= 0; i--)
            {
                TradeConditionLine tline = _tradeConditionLines[i];
                if (tline.Containers.GetElementMask()==line.Containers.GetElementMask())
                {
                    return tline;
                }
            }
            return null;
        }


        /// <summary>
        /// Same newest-first scan over position lines; returns null when no position line shares
        /// the mask.
        /// </summary>
        private static PositionLine FindAnotherLine(TradeConditionLine line)
        {
            for (int i = _positionLines.Count - 1; i >= 0; i--)
            {
                PositionLine pline = _positionLines[i];
                if (pline.Containers.GetElementMask() == line.Containers.GetElementMask())
                {
                    return pline;
                }
            }
            return null;
        }


    }
}
