/*
 * Pairs a brush key (default BrushKeys.L1) with an opacity (default 1), and two instances are
 * equal when both values match.
 */
using Weldalio.UI;
using System;

namespace Weldalio.Sdk
{
    public sealed class PriceLimitsBrush : IEquatable<PriceLimitsBrush>
    {

        public bool Equals(PriceLimitsBrush other)
        {
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }

            return BrushKey == other.BrushKey && Opacity == other.Opacity;
        }

        public string BrushKey { get; set; } = BrushKeys.L1;

        public double Opacity { get; set; } = 1;
    }
}
