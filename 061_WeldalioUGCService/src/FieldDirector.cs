/*
 * Holds a static flag that the column DTOs' ShouldSerialize methods return.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.UGC.Service
{
    public class FieldDirector
    {
        public static bool IsLocal { get; set; }
    }
}
