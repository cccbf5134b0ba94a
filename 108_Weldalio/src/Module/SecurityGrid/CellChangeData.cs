/*
 * Holds one Security with a list of Field values, which starts empty rather than null.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public class CellChangeData
    {
        public Security security;
        public List<Field> fields = new List<Field>();
    }
}
