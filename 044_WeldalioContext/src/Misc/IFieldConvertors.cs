/*
 * Try-style lookups mapping a field to its text-format or colour enum value.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Context.Misc
{
    public interface IFieldConvertors : IWeldalioInterface
    {
        bool GetText(Field field, out Enum fieldValueFormat);
        bool GetColor(Field field, out Enum fieldValueColor);
    }
}
