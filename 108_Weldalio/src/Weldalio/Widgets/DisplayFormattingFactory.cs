/*
 * Factory shortcuts that build display-format schemes from a format string and an optional format
 * provider. The plain scheme sets the format through the ValueFormat property, and both
 * self-judgement variants take it in their constructors.
 */
using GalvoLin.Abstractions;
using System;

namespace Weldalio.Widgets
{
    public static class DisplayFormattingFactory
    {
        public static GenericScheme CreateScheme(string format, IFormatProvider? provider = null)
        {
            return new GenericScheme(provider) { ValueFormat = format };
        }

        /// <summary>
        /// Returned as the base GenericScheme type even though the concrete subclass is
        /// constructed.
        /// </summary>
        public static GenericScheme CreateSelfJudgementNumberScheme(string format, IFormatProvider? provider = null)
        {
            return new SelfJudgementNumberScheme(format, provider);
        }

        public static GenericScheme CreateSpecialSelfJudgementNumberScheme(string format, IFormatProvider? provider = null)
        {
            return new SpecialSelfJudgementNumberScheme(format, provider);
        }
    }
}
