/*
 * Flat description of one alert condition for a catalogue; CloudMap.ToDescriptors fills it from
 * cloud data and sets IsRemote to true.
 */
using System.Collections.Generic;
using Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    public sealed class ConditionDescriptor
    {
        public string Key { get; set; }
        public string DisplayText { get; set; }
        public int Category { get; set; }
        public string CategoryName { get; set; }
        public int InputKind { get; set; }
        public string Unit { get; set; }
        public string ValueType { get; set; }
        /// <summary>
        /// MultiOptions stays null unless the source supplies a list of choices.
        /// </summary>
        public IReadOnlyList<string> MultiOptions { get; set; }
        public bool IsRemote { get; set; }
    }
}
