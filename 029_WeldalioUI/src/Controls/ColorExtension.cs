/*
 * Makes translucent copies of solid brushes. Each double overload checks that strength lies in 0
 * to 1, scales it to a byte and passes it to the byte overload. That overload copies the brush's
 * Color struct, replaces its alpha with the byte and wraps it in a new SolidColorBrush, so the
 * input brush keeps its color.
 */
using System;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public static class ColorExtension
    {
        public static SolidColorBrush OfStrength(this SolidColorBrush brush, double strength = 0.75d)
        {
            if ((strength < 0) || (strength > 1))
            {
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }

            // The cast truncates the scaled value, so 0.75 gives 191.25 and then 191, the byte
            // overload's default. The byte argument makes the call pick that overload.
            return OfStrength(brush, (byte)(strength * byte.MaxValue));
        }

        public static SolidColorBrush OfStrength(this Color color, double strength = 0.75d)
        {
            if ((strength < 0) || (strength > 1))
            {
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }
            return OfStrength(new SolidColorBrush(color), (byte)(strength * byte.MaxValue));
        }

        public static SolidColorBrush OfStrength(this Brush brush, double strength = 0.75d)
        {
            if ((strength < 0) || (strength > 1))
            {
                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }
            // The cast accepts only SolidColorBrush instances; any other Brush subtype makes the
            // cast throw.
            return OfStrength((SolidColorBrush)brush, (byte)(strength * byte.MaxValue));
        }

        public static SolidColorBrush OfStrength(this SolidColorBrush colorBrush, byte strength = 191)
        {
            Color color = colorBrush.Color;

            // Alpha 0 becomes 1, so even strength 0 gives a brush that is nearly, but not fully,
            // transparent.
            color.A = strength == 0 ? (byte)1 : strength;

            return new SolidColorBrush(color);
        }
    }
}
