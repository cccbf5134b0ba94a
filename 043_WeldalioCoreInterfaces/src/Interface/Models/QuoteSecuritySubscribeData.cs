/*
 * A list of rows, each mapping QuoteField to its value; the constructor presizes the list.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Interface.Models
{
    public class QuoteSecuritySubscribeData : List<Dictionary<QuoteField, object>>
    {
        public QuoteSecuritySubscribeData(int capacity)
            : base(capacity)
        { }

    }
}
