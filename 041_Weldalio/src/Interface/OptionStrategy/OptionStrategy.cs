using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Weldalio.Interface
{
    /// <summary>
    /// One option strategy of the catalogue (OptionStrategyManage): its texts, its type, its legs
    /// and its tags. Each list of OptionLegsFormDic holds one item per option leg, in the leg order
    /// of OperateStr: Second whether the leg buys, First whether it is a call, IsBuy how many
    /// contracts it trades (one when not given).
    /// </summary>
    public class OptionStrategy
    {
        public string StrategyName { get; set; }

        public string StrategyKindStr { get; set; }

        public string ApplySceneStr { get; set; }

        public string FeaturesStr { get; set; }

        public string OperateStr { get; set; }

        public OptionStrategyType StrategyType { get; set; }

        /// <summary>
        /// The number of option legs (a leg in the underlying is not counted).
        /// </summary>
        public int LegCount { get; set; }

        /// <summary>
        /// Whether the strategy's group security is shown on the call side.
        /// </summary>
        public bool GroupSecurityIsCall { get; set; } = true;

        /// <summary>
        /// Whether the strategy's group security is bought (its ask side is the one a click takes).
        /// </summary>
        public bool GroupSecurityIsBuy { get; set; } = true;

        public Dictionary<OptionLegsFormType, List<object>> OptionLegsFormDic { get; set; } = new Dictionary<OptionLegsFormType, List<object>>();

        /// <summary>
        /// The tags shown with the strategy (market direction, profit, loss), each with its brush,
        /// in the order added.
        /// </summary>
        public Dictionary<string, Brush> OptionStrategyTagDic { get; } = new Dictionary<string, Brush>();

        public List<int> SelectTwoWayIndexList { get; set; }

        /// <summary>
        /// A strategy of one option leg at most (also None and the single leg).
        /// </summary>
        public bool IsOneLegStrategy => LegCount <= 1;

        /// <summary>
        /// Every option leg is a call (the board then shows the call side only).
        /// </summary>
        public bool IsFullCallLegs => LegsAreAll(true);

        /// <summary>
        /// Every option leg is a put.
        /// </summary>
        public bool IsFullPutLegs => LegsAreAll(false);

        private bool LegsAreAll(bool isCall)
        {
            return LegCount > 0
                && OptionLegsFormDic.TryGetValue(OptionLegsFormType.First, out var calls)
                && calls.Count >= LegCount
                && calls.Take(LegCount).All(c => (bool)c == isCall);
        }

        /// <summary>
        /// The contracts leg i trades: positive when it buys, negative when it sells.
        /// </summary>
        public int GetStrategyLegTradeCount(int legIndex)
        {
            var count = OptionLegsFormDic.TryGetValue(OptionLegsFormType.IsBuy, out var counts) && legIndex < counts.Count
                ? Convert.ToInt32(counts[legIndex])
                : 1;
            var buys = !OptionLegsFormDic.TryGetValue(OptionLegsFormType.Second, out var sides) || legIndex >= sides.Count || (bool)sides[legIndex];
            return buys ? count : -count;
        }

        /// <summary>
        /// Each leg's signed trade count as text, the multipliers the group security's values are
        /// computed with.
        /// </summary>
        public List<string> GetOperates()
        {
            return Enumerable.Range(0, LegCount).Select(i => GetStrategyLegTradeCount(i).ToString()).ToList();
        }
    }

    public static class OptionStrategyTagExtension
    {
        /// <summary>
        /// Adds the pair, or sets its value where its key is held already.
        /// </summary>
        public static void AddKvp<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> pair)
        {
            dictionary[pair.Key] = pair.Value;
        }
    }
}
