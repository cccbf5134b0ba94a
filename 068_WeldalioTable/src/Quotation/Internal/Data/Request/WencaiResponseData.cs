/*
 * Carries a response: field values keyed by security and field, the securities returned, and the
 * fields that got no reply.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Table.Quotation.Internal.Data.Request
{
    public class WencaiResponseData
    {
        public Dictionary<Security, Dictionary<Field, FieldValue>> Data { get; set; }
        public List<Security> Securities = new List<Security>();
        public List<Field> NotReplyedFields = new List<Field>();
    }
}
