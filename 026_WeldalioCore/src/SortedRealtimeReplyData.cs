/*
 * Holds realtime reply values as a map from security to its field values, assembled from one or
 * more DataResponseV2 messages. Responses flagged IsBad are ignored. The rest are merged so that a
 * later response overwrites an earlier value for the same security and field. Calculator fields
 * are then computed over the finished map. The single-security constructor first seeds a row with
 * every requested field, so fields the response lacks are still present with null values.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.IO.Compression;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class SortedRealtimeReplyData : ReplyData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Security, Dictionary<Field, object>> dataBySecurity = null;

        /// <summary>
        /// The seeded row makes data non-null before merging. So MergeResponse always takes its
        /// merge path here, and Calculate always runs, even for a bad response.
        /// </summary>
        public SortedRealtimeReplyData(DataResponseV2 data_response_v2, Security security, ICollection<QuoteField> fields)
        {
            checked
            {
                Dictionary<Field, object> dictionary = new Dictionary<Field, object>();
                dictionary[QuoteFields.full_code] = security;
                if (this.data == null)
                {
                    this.data = new Dictionary<Security, Dictionary<Field, object>>();
                }
                this.data[security] = dictionary;
                foreach (QuoteField current in fields)
                {
                    // Skipping full_code keeps the Security stored above from being reset to null.
                    if (!current.Equals(QuoteFields.full_code))
                    {
                        dictionary[current] = null;
                    }
                }
                if (!data_response_v2.IsBad)
                {
                    MergeResponse(data_response_v2);
                }
                if (this.data != null)
                {
                    Calculate(fields);
                }
            }
        }

        /// <summary>
        /// With no responses, or only bad ones, data stays null and Calculate is skipped, so the
        /// data property returns null.
        /// </summary>
        public SortedRealtimeReplyData(IEnumerable<DataResponseV2> data_response_v2, ICollection<QuoteField> fields)
        {
            checked
            {
                using (IEnumerator<DataResponseV2> enumerator = data_response_v2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DataResponseV2 current = enumerator.Current;
                        if (!current.IsBad)
                        {
                            MergeResponse(current);
                        }
                    }
                }
                if (this.data != null)
                {
                    Calculate(fields);
                }
            }
        }

        /// <summary>
        /// For every security and every requested field that CalculatorCenter treats as a
        /// calculator id, stores the result in that security's row. The whole map is passed to
        /// Calc, and results are written into it during the loop. Values computed earlier are
        /// therefore part of the map passed for later fields. data must be non-null, which both
        /// constructors check before calling.
        /// </summary>
        public void Calculate(ICollection<QuoteField> fields)
        {
            checked
            {
                using (Dictionary<Security, Dictionary<Field, object>>.Enumerator enumerator = this.data.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<Security, Dictionary<Field, object>> current = enumerator.Current;
                        using (IEnumerator<QuoteField> enumerator2 = fields.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                QuoteField current2 = enumerator2.Current;
                                if (CalculatorCenter.IsCalclatorId(current2))
                                {
                                    object obj = CalculatorCenter.Calc(current2, current.Key, this.data);
                                    current.Value[current2] = obj;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first merged response's dictionary becomes the store itself, not a copy. Later
        /// responses add missing securities and overwrite field values key by key, keeping any
        /// fields they do not mention.
        /// </summary>
        private void MergeResponse(DataResponseV2 dg)
        {
            checked
            {
                Dictionary<Security, Dictionary<Field, object>> dictionary = dg.AsSecurityDic();
                if (this.data == null)
                {
                    this.data = dictionary;
                    return;
                }
                using (Dictionary<Security, Dictionary<Field, object>>.Enumerator enumerator = dictionary.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<Security, Dictionary<Field, object>> current = enumerator.Current;
                        Dictionary<Field, object> dictionary2 = null;
                        if (!this.data.TryGetValue(current.Key, out dictionary2))
                        {
                            dictionary2 = new Dictionary<Field, object>();
                            this.data[current.Key] = dictionary2;
                        }
                        using (Dictionary<Field, object>.Enumerator enumerator2 = current.Value.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                KeyValuePair<Field, object> current2 = enumerator2.Current;
                                dictionary2[current2.Key] = current2.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The public setter lets callers replace the whole map, including with null.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> data
        {
            get
            {
                return this.dataBySecurity;
            }
            set
            {
                this.dataBySecurity = value;
            }
        }
    }
}
