/*
 * Holds a target's type name, numeric value and line colour as plain settable properties.
 */
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    internal class TargetDataModel
    {
        public string TargetType { get; set; }

        public double Value { get; set; }

        public string LineColor { get; set; }
    }
}
