/*
 * Holds a snapshot reply as a map from security to field values, plus an error code and headers.
 * The readers return a fallback (NaN, an empty string or false) when ErrorCode is nonzero, when
 * the field is not a QuoteField, or when the security or field is missing. TryGetValue alone
 * ignores the error code.
 */
namespace Snapshots
{
    using Weldalio.Core;
    using Weldalio.Core.Extension;
    using System.Collections.Generic;
    using Weldalio.Core.Interfaces.Dto;
    using Weldalio.Core.Interfaces.Reponse;
    using Weldalio.Core.Interfaces.DataAccess.Business;

    internal class SnapshotReplyData : IHistorySnapshotReplyData, IReplyData, IQuerySecurityData, IBusinessResponse
    {
        /// <summary>
        /// Created once and exposed without a setter, so callers add headers to this same list.
        /// </summary>
        private readonly IList<IResponseHeader> headers = new List<IResponseHeader>();

        private IDictionary<Security, IDictionary<QuoteField, object>> snapshotData;

        /// <summary>
        /// Stores the caller's dictionary itself, so later changes to it show through every reader.
        /// </summary>
        internal SnapshotReplyData(IDictionary<Security, IDictionary<QuoteField, object>> replySortData)
        {
            this.SnapshotData = replySortData;
        }

        public IDictionary<Security, IDictionary<QuoteField, object>> SnapshotData
        {
            get
            {
                return this.snapshotData;
            }

            set
            {
                this.snapshotData = value;
            }
        }

        public bool IsBad
        {
            get
            {
                // Any nonzero code counts as bad, so a freshly built reply with the default code
                // reads as good.
                return this.ErrorCode != 0;
            }
        }

        public IList<IResponseHeader> Headers
        {
            get
            {
                return this.headers;
            }
        }

        public BussinessResponseCode ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        /// <summary>
        /// NaN stands for every failure, so a caller cannot tell a stored NaN from a missing field.
        /// </summary>
        public double GetDoubleValue(Security security, Field field)
        {
            if (!this.IsBad)
            {
                QuoteField q = field as QuoteField;
                if (q != null)
                {
                    IDictionary<QuoteField, object> fields;
                    object valueObj;
                    if (this.SnapshotData.TryGetValue(security, out fields) && fields.TryGetValue(q, out valueObj))
                    {
                        var retValue = valueObj.ValueAsDouble();
                        return retValue;
                    }
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// The double of each asked QuoteField, as GetDoubleValue reads it; other fields are left out.
        /// </summary>
        public Dictionary<T, double> GetDoubleValues<T>(Security security, IReadOnlyCollection<T> fields) where T : Field
        {
            var values = new Dictionary<T, double>();
            foreach (var field in fields)
            {
                // A QuoteField that is missing still gets a key with the value NaN, so only the
                // type test decides which keys appear.
                if (field is QuoteField)
                    values[field] = GetDoubleValue(security, field);
            }
            return values;
        }

        public string GetStringValue(Security security, Field field)
        {
            if (!this.IsBad)
            {
                QuoteField q = field as QuoteField;
                if (q != null)
                {
                    IDictionary<QuoteField, object> fields;
                    object valueObj;
                    if (this.SnapshotData.TryGetValue(security, out fields) && fields.TryGetValue(q, out valueObj))
                    {
                        var retValue = valueObj.ValueAsString();
                        return retValue;
                    }
                }
            }

            // Failures return string.Empty rather than null, so callers need no null check.
            return string.Empty;
        }

        public bool IsExists(Security security)
        {
            if (!this.IsBad)
            {
                // Only the security is checked; a security that is present may still lack any
                // given field.
                return this.SnapshotData.ContainsKey(security);
            }

            return false;
        }

        /// <summary>
        /// Needs the boxed value to be exactly T. A stored int asked for as double returns false
        /// with value 0, since unboxing does not convert.
        /// </summary>
        public bool TryGetValue<T>(Security security, Field field, out T value) where T : struct
        {
            QuoteField q = field as QuoteField;
            if (q != null)
            {
                IDictionary<QuoteField, object> fields;
                object valueObj;
                if (this.SnapshotData.TryGetValue(security, out fields) && fields.TryGetValue(q, out valueObj))
                {
                    if (valueObj is T)
                    {
                        value = (T)valueObj; // 装箱，会在拆箱。
                        return true;
                    }
                }
            }

            value = default(T);
            return false;
        }
    }
}
