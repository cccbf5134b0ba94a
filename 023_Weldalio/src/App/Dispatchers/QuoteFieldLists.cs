/*
 * Groups two lists of quote fields, both created empty, which callers fill and read directly.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace App.Dispatchers
{
    internal class QuoteFieldLists
    {
        public List<QuoteField> QuoteFields = new List<QuoteField>();
        public List<QuoteField> OtherQuoteFields = new List<QuoteField>();
    }
}
