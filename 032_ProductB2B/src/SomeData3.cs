/*
 * Plain data holder with internal fields: two quote field lists, an XML document and a period
 * string, with no behavior.
 */
using System.Collections.Generic;
using Weldalio.Common;
using Weldalio.UI.Theming;
using System.Net.Http;
using Weldalio.Core;
using System.Xml;

namespace Product.B2B
{
    public class SomeData3
    {
        internal List<QuoteField> fields;
        internal XmlDocument xml_doc;
        internal string period_str;
        internal List<QuoteField> ex_fields;
    }
}
