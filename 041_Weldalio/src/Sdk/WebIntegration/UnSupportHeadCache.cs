/*
 * Holds cached filter data as an integer-to-integer index map and a list of IDDtos.
 */
using Weldalio.Table.BaseModel;
using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    class UnSupportHeadCache
    {
        internal Dictionary<int, int> FilterFieldsIndex = new Dictionary<int, int>();
        internal List<IDDtos> FilterIDDtos = new List<IDDtos>();

        internal bool IsEmpty()
        {
            // Counts as empty when either collection has no entries, even if the other one is
            // filled.
            return FilterFieldsIndex.Count == 0 || FilterIDDtos.Count == 0;
        }
    }
}
