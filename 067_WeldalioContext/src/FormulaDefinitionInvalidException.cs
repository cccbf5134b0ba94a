/*
 * Signals an unusable formula definition, always with the same fixed message.
 */
using System;

namespace Weldalio.Context
{
    public sealed class FormulaDefinitionInvalidException : Exception
    {
        public FormulaDefinitionInvalidException()
            : base("Formula definition is invalid.")
        {
        }
    }
}
