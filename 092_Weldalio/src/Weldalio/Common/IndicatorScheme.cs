using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One parameter scheme of an indicator for a period: its id and its parameters and lines
    /// (041's IndicatorParamters; IndicatorParamterManager.GetIndicatorConfigParamter).
    /// </summary>
    public class IndicatorScheme
    {
        public int SchemeId { get; set; }

        public IndicatorParamters IndicatorParamter { get; set; } = new IndicatorParamters { ParamList = new List<IndicatorParamsInfo>() };
    }

    /// <summary>
    /// An indicator's schemes for one period (the indicator dialogs and the delegate settings read and
    /// edit it): the schemes, which one is selected, and the period they are for.
    /// </summary>
    public class IndicatorConfigParamter
    {
        public string PeriodId { get; set; }

        internal Period Period { get; set; }

        public int SelectedSchemeID { get; set; }

        public List<IndicatorScheme> IndicatorSchemeCollections { get; } = new List<IndicatorScheme>();

        public IndicatorScheme CurrentScheme => IndicatorSchemeCollections.FirstOrDefault(it => it.SchemeId == SelectedSchemeID);
    }

    /// <summary>
    /// An indicator pack's settings over the periods asked so far (IndicatorParamterManager.GetIndicatorConfigParamtersByKey):
    /// one IndicatorConfigParamter a period, the scheme "apply to all periods" chose, and whether an edit waits to be
    /// written (the manager's Dispose writes it).
    /// </summary>
    public class IndicatorConfigParamters
    {
        public string PackKey { get; set; }

        public List<IndicatorConfigParamter> IndicatorConfigCollections { get; } = new List<IndicatorConfigParamter>();

        public IndicatorScheme AllPeriodScheme { get; set; }

        public bool IsChanged { get; set; }

        public IndicatorConfigParamter GetIndicatorConfigParamter(Period period)
        {
            return IndicatorConfigCollections.FirstOrDefault(it => it.PeriodId == period.name);
        }
    }
}
