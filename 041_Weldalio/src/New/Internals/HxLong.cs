using System;
using System.Collections;
using System.Runtime.InteropServices;
using Weldalio.Core.Protocols;

namespace Weldalio.New.Internals
{
    /// <summary>
    /// Pack = 1 with a single uint field keeps the struct exactly four bytes, so it can overlay a
    /// raw wire value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HxLong
    {
        public uint value;
        static int[] g_Multi = new int[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000 };
        private BitArray bits => new BitArray(BitConverter.GetBytes(this.value));

        public double ToDouble()
        {
            // Both 0x80000000 and 0xFFFFFFFF decode as negative zero before any field is read.
            if (this.value == 2147483648u || value == 0xffffffff)
            {
                return -0.0;
            }

            // Bits 0-26 hold the magnitude, bit 27 the sign, bits 28-30 index g_Multi, bit 31
            // chooses divide over multiply.
            uint tmp = WeldalioHelper.SubBitsToUInt32(this.bits, 0, 27);
            uint sign = WeldalioHelper.SubBitsToUInt32(this.bits, 27, 1);
            uint exp = WeldalioHelper.SubBitsToUInt32(this.bits, 28, 3);
            uint over = WeldalioHelper.SubBitsToUInt32(this.bits, 31, 1);

            double muti = g_Multi[exp];
            // For example magnitude 12345 with exp 2 gives 123.45 when bit 31 is set, 1234500 when
            // clear.
            if (over == 1)
            {
                muti = (tmp * 1.0) / muti;
            }
            else
            {
                muti = (tmp * 1.0) * muti;
            }

            if (sign != 0)
            {
                return (-muti);
            }

            return muti;
        }

        /// <summary>
        /// The value as a reply of the given kind reads it: a push marks a bad value with
        /// 0x80000000 (NaN) and a field without an update with 0xFFFFFFFF (double.MinValue); a
        /// response marks a bad value with either (NaN); any other value is decoded.
        /// </summary>
        public double ToDouble(HxLongConversion conversion)
        {
            return Marked(this.value, conversion, out double mark) ? mark : ToDouble();
        }

        /// <summary>
        /// Whether a raw wire value is one of the marks of <see cref="ToDouble(HxLongConversion)"/>, and the mark's value.
        /// </summary>
        public static bool Marked(uint raw, HxLongConversion conversion, out double mark)
        {
            mark = double.NaN;
            if (conversion == HxLongConversion.AsPush)
            {
                if (raw == DoubleExtension.HxLongPushNoUpdate)
                {
                    mark = double.MinValue;
                    return true;
                }
                return raw == DoubleExtension.HxLongPushBad;
            }
            return raw == DoubleExtension.HxLongBadResponse1 || raw == DoubleExtension.HxLongBadResponse2;
        }

        public override string ToString()
        {
            return ToDouble().ToString();
        }
    }
}
