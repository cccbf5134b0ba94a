using System.Collections.Generic;
using Newtonsoft.Json;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Jalsavan.Sdk.DiyArbitrage
{
    /// <summary>
    /// A custom arbitrage combination of the user: its code under the custom arbitrage market, the
    /// name the grids, titles and warnings show in place of the quote's, and the formula over the
    /// legs' codes in infix form (such as "2*rb2405-hc2405"), which the code column shows.
    /// </summary>
    public class DiyArbitrageContract
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Formula { get; set; }

        [JsonIgnore]
        public Security Security => new Security(Markets.DiyArbitrage, Code);
    }

    /// <summary>
    /// The user's combinations in the order they were made, kept by the configuration store.
    /// </summary>
    public class DiyArbitrageContractConfig
    {
        public List<DiyArbitrageContract> Contracts { get; set; } = new List<DiyArbitrageContract>();
    }

    /// <summary>
    /// A combination's data as it is being computed: its status and how far it got (0-100).
    /// </summary>
    public class DiyArbitrageCalculateResult
    {
        public CalculateStatus Status { get; set; }

        public double ProgressValue { get; set; }
    }

    /// <summary>
    /// What the edit window was opened for: a new combination (from the grid's add icon, or from a
    /// contract's header menu) or an existing one changed.
    /// </summary>
    public enum DiyArbitrageOperation
    {
        Add,
        Modify,
        Contract,
    }
}
