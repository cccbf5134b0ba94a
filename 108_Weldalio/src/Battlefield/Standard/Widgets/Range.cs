/*
 * Maps values to a 0 to 1 ratio and back, in two ways: by list position for discrete objects, or
 * linearly between a minimum and a maximum for numbers.
 */
using System.Collections.Generic;
using System.Linq;
namespace Battlefield.Standard.Widgets
{
    public class DiscreteRange
    {
        public List<object> Objects
        {
            get;
            set;
        } = new List<object>();

        public double ValueToRatio(object value)
        {
            // Four objects give ratios of 0, 0.25, 0.5 and 0.75. A value that is not in the list
            // has an index of -1, which gives a negative ratio.
            return (double)IndexOf(value) / Objects.Count;
        }

        public object RatioToValue(double ratio)
        {
            // The index is truncated, so 0.6 with four objects gives index 2. The ratio must stay
            // in [0, 1) to give a valid index.
            var index = (int)(ratio * Objects.Count);
            return Objects[index];
        }

        private int IndexOf(object value)
        {
            return Objects.IndexOf(value);
        }
    }

    public class NumericRange
    {
        public double MaxValue
        {
            get;
            set;
        }

        public double MinValue
        {
            get;
            set;
        }

        public double Span
        {
            get
            {
                return MaxValue - MinValue;
            }
        }

        public double ValueToOffset(double value)
        {
            return value - MinValue;
        }

        public double OffsetToValue(double offset)
        {
            return offset + MinValue;
        }

        public double ValueToRatio(double value)
        {
            // With Min 10 and Max 20, the value 15 gives a ratio of 0.5. If Min equals Max, Span
            // is zero and the double division gives NaN or an infinity.
            return (value - MinValue) / Span;
        }

        public double RatioToValue(double ratio)
        {
            return ratio * Span + MinValue;
        }        
    }
}
