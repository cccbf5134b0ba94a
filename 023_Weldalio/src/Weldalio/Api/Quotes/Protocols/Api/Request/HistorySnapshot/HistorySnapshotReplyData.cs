/*
 * Wraps a history-snapshot reply as a map from security to its quote fields and answers typed
 * lookups against it. The double and string getters check the error code first, then need the
 * field to be a QuoteField stored for that security. They return NaN or an empty string on a miss.
 * TryGetValue skips the error check and succeeds only on an exact type match.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.HistorySnapshot
{
    internal class HistorySnapshotReplyData : IHistorySnapshotReplyData
    {
        public IList<IResponseHeader> Headers { get; } = new List<IResponseHeader>();

        internal HistorySnapshotReplyData(IDictionary<Core.Security, IDictionary<Core.QuoteField, object>> replyData)
        {
            this.SnapshotData = replyData;
        }

        public IDictionary<Core.Security, IDictionary<Core.QuoteField, object>> SnapshotData { get; set; }

        #region --IBussinessResponse--
        /// <summary>
        /// Any code other than OK, whether set by a parser or left at its default, makes every
        /// getter and IsExists treat the snapshot as empty.
        /// </summary>
        public bool IsBad => this.ErrorCode != BussinessResponseCode.OK;

        public BussinessResponseCode ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        #endregion

        #region --IReplyData--
        public double GetDoubleValue(Core.Security security, Core.Field field)
        {
            if (IsBad)
                return double.NaN;
            // A Field that is not a QuoteField can never match, because SnapshotData is keyed by
            // QuoteField only.
            if (field is Core.QuoteField qf && this.SnapshotData.TryGetValue(security, out var value) && value.TryGetValue(qf, out var val))
            {
                return val.ValueAsDouble();
            }

            return double.NaN;
        }

        public Dictionary<T, double> GetDoubleValues<T>(Core.Security security, IReadOnlyCollection<T> fields) where T : Core.Field
        {
            // Each field maps to its own GetDoubleValue result. A field listed twice makes
            // ToDictionary throw on the duplicate key.
            return fields.ToDictionary(x => x, x => this.GetDoubleValue(security, x));
        }

        public string GetStringValue(Core.Security security, Core.Field field)
        {
            if (IsBad)
                return string.Empty;

            if (field is Core.QuoteField qf && this.SnapshotData.TryGetValue(security, out var value) && value.TryGetValue(qf, out var val))
            {
                return val.ValueAsString();
            }

            return string.Empty;
        }

        public bool IsExists(Core.Security security)
        { 
            // A bad reply reports no security even when SnapshotData holds it.
            return IsBad == false && this.SnapshotData.ContainsKey(security);
        }

        public bool TryGetValue<T>(Core.Security security, Core.Field field, out T value) where T : struct
        {
            // Unlike the other getters, this one reads the data even when IsBad is true.
            if (field is Core.QuoteField qf && this.SnapshotData.TryGetValue(security, out var value2) && value2.TryGetValue(qf, out var val))
            {
                // The pattern only matches a boxed value of exactly T. A stored int asked for as
                // double returns false rather than being converted.
                if (val is T v)
                {
                    value = v;
                    return true;
                }
            }
            value = default(T);
            return false;


        }
        #endregion
    }
}
