/*
 * Carries the result of a trade lookup: a window of (stamp, field values) trades, Start/End
 * positions to highlight inside it, source-cache indices and a found flag.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;


namespace Weldalio.Widgets
{
    internal class CurTimeDetailData
    {
        public int Start;
        public int End;
        public int CurIndex = 0;
        public int CacheStartIndex = 0;
        public int CacheEndIndex = 0;
        public int CacheCount = 0;
        public List<Tuple<long, Dictionary<QuoteField, FieldValue>>> valuelist = new List<Tuple<long, Dictionary<QuoteField, FieldValue>>>();

        public InqueryInfo info = null;

        public bool bFind = false;
    }
}
