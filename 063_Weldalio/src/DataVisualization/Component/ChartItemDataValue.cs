using System;

using System.Windows;
using System.Windows.Controls;


namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Class ChartItemDataValue.
    /// </summary>
    public class ChartItemDataValue
    {
        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        /// <value>The Value.</value>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the BrushKey.
        /// </summary>
        /// <value>The BrushKey.</value>
        public string BrushKey { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartItemDataValue" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="brushkey">The brushkey.</param>
        public ChartItemDataValue(string value, string brushkey)
        {
            this.Value = value;
            this.BrushKey = brushkey;
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return this.Value.ToString();
        }

    }
}
