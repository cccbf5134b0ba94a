using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Interface
{
    /// <summary>
    /// Whether a picked option can take a leg of a strategy: IsSuccess when it can, and ReplaceModel the
    /// chosen leg it takes the place of when every leg of its kind is chosen already.
    /// </summary>
    public class BuildLegResult
    {
        public bool IsSuccess { get; set; }

        public OptionStrategySelectModel ReplaceModel { get; set; }
    }

    /// <summary>
    /// The option board's leg rules. Leg i of a strategy is a call
    /// when First[i] is true and buys when Second[i] is true (a strategy without those lists takes any option);
    /// the chosen legs fill the strategy's legs in order, each the first free leg of its kind.
    /// </summary>
    public static class OptionStrategySelectModelExe
    {
        public static BuildLegResult CanMeetOptionStrategyLeg(OptionStrategySelectModel model, Dictionary<OptionLegsFormType, List<object>> legsForm,
            List<OptionStrategySelectModel> selectedModels, OptionStrategy strategy)
        {
            var legOwners = new OptionStrategySelectModel[strategy.LegCount];
            foreach (var selected in selectedModels)
            {
                var free = Enumerable.Range(0, legOwners.Length).Where(i => legOwners[i] == null && LegTakes(legsForm, i, selected)).DefaultIfEmpty(-1).First();
                if (free >= 0)
                {
                    legOwners[free] = selected;
                }
            }
            var legs = Enumerable.Range(0, legOwners.Length).Where(i => LegTakes(legsForm, i, model)).ToList();
            if (legs.Count == 0)
            {
                return new BuildLegResult();
            }
            var freeLeg = legs.Where(i => legOwners[i] == null).DefaultIfEmpty(-1).First();
            return new BuildLegResult { IsSuccess = true, ReplaceModel = freeLeg >= 0 ? null : legOwners[legs[0]] };
        }

        private static bool LegTakes(Dictionary<OptionLegsFormType, List<object>> legsForm, int leg, OptionStrategySelectModel model)
        {
            return Matches(legsForm, OptionLegsFormType.First, leg, model.IsCall) && Matches(legsForm, OptionLegsFormType.Second, leg, model.IsBuy);
        }

        private static bool Matches(Dictionary<OptionLegsFormType, List<object>> legsForm, OptionLegsFormType form, int leg, bool value)
        {
            return !legsForm.TryGetValue(form, out var values) || leg >= values.Count || (bool)values[leg] == value;
        }
    }
}
