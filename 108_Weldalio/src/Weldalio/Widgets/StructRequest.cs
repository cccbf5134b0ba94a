using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One request of a field that has its own fetch (industry, limit-up statistics): the request
    /// id that tells a superseded answer, the securities and the field.
    /// </summary>
    public struct StructRequest
    {
        public int requestID;

        public List<Security> securities;

        public Field fieldRequest;
    }
}
