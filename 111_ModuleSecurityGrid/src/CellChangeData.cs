/*
 * Carries one security and the fields whose grid cells a push update changed.
 */
using System.Collections.Generic;

namespace Module.SecurityGrid
{

    public class CellChangeData
    {
        public Weldalio.Sdk.Security security;

        public List<Weldalio.Sdk.Field> fields = new List<Weldalio.Sdk.Field>();
    }
}
