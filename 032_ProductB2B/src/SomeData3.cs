using System.Collections.Generic;
using Weldalio.Common;
using Weldalio.UI.Theming;
using Product.B2B.Features.StrategyPanel;
using WeldalioNext.B2B.Modules.Util;
using System.Net.Http;
using Product.B2B.Features.OrderManager.DataModels;
using Weldalio.Core;
using System.Xml;
using Weldalio.Quotes;
using Product.B2B.Features.PowerOrder;

namespace Product.B2B
{
    /// <summary>
    /// Fields are internal, so only code in this assembly can fill them; nothing here gives them
    /// starting values.
    /// </summary>
    public class SomeData3
    {
        internal List<QuoteField> fields;
        internal XmlDocument xml_doc;
        internal string period_str;
        internal List<QuoteField> ex_fields;
    }
}
