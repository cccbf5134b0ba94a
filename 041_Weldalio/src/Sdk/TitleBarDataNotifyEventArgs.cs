using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The values a chart hands its title bar: field values by field, the listed values with and
    /// without an index, and the slot a single update is for.
    /// </summary>
    public class TitleBarDataNotifyEventArgs : EventArgs
    {
        public Dictionary<QuoteField, FieldValue> FieldDataDic { get; set; } = new Dictionary<QuoteField, FieldValue>();

        public List<KeyValuePair<string, FieldValue>> IndexListDataDic { get; set; } = new List<KeyValuePair<string, FieldValue>>();

        public List<KeyValuePair<string, FieldValue>> NoIndexListDataDic { get; set; } = new List<KeyValuePair<string, FieldValue>>();

        public int index { get; set; }
    }
}
