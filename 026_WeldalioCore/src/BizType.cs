/*
 * Holds the business-type name "blockstock" as a public static string.
 */
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Core
{
    public class BizType
    {
        public static string blockstock = "blockstock";
    }
}
