/*
 * Describes an indicator field, on top of a QuoteField, by an index ID and an optional
 * default-attributes string. Equality, the == and != operators and the hash use only those two
 * strings, so two instances with different field IDs or display names can still be equal. Info
 * looks the field up in DataModelConstants.IndicatorFieldDictionary using that equality. When
 * there is no entry, it falls back to a new WeldalioFieldInfo that is not stored.
 */
using System;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    public class IndicatorField : QuoteField
    {
        public string IndexId { get; set; }
        /// <summary>
        /// -99-99 999-99-99 001-003-055-001-055-099 等
        /// </summary>
        public string DefaultAttributes { get; set; }

        /// <summary>
        /// Leaves DefaultAttributes null, which equals only another null and not an empty string.
        /// </summary>
        public IndicatorField(string indexId, uint fieldId, string displayName = "", FieldDataType dataType = FieldDataType.UserDefined, TradeClass tradeClass = TradeClass.Intraday) : base(fieldId, displayName, dataType, tradeClass)
        {
            this.IndexId = indexId;
        }

        public IndicatorField(string indexId, uint fieldId, string defaultAttributes, string displayName = "", FieldDataType dataType = FieldDataType.UserDefined, TradeClass tradeClass = TradeClass.Intraday) : base(fieldId, displayName, dataType, tradeClass)
        {
            this.IndexId = indexId;
            this.DefaultAttributes = defaultAttributes;
        }

        public override WeldalioFieldInfo Info
        {
            get
            {
                DataModelConstants.IndicatorFieldDictionary.TryGetValue(this, out var info);
                // A missing entry gets a fresh WeldalioFieldInfo on every call; it is not added to
                // the dictionary, so changes made to it do not persist.
                if (info == null)
                {
                    info = new WeldalioFieldInfo();
                }

                return info;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is IndicatorField pidInfo)
            {
                return Equals(this, pidInfo);
            }

            // Objects that are not an IndicatorField fall back to the base class comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            int hashCode = IndexId?.GetHashCode() ?? 0;
            // Null and empty attributes add nothing to the hash, so they hash alike while Equals
            // keeps them apart; equal fields still always hash equal.
            if (!string.IsNullOrEmpty(DefaultAttributes))
            {
                hashCode = (hashCode * 31) + DefaultAttributes.GetHashCode();
            }
            return hashCode;
        }

        public static bool operator ==(IndicatorField left, IndicatorField right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(IndicatorField left, IndicatorField right)
        {
            return !Equals(left, right);
        }

        private static bool Equals(IndicatorField left, IndicatorField right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (ReferenceEquals(left, null))
                return false;

            if (ReferenceEquals(right, null))
                return false;

            // IndexId compares ordinally and case-sensitively, and two null IDs count as equal.
            if (!string.Equals(left.IndexId, right.IndexId, StringComparison.Ordinal))
                return false;

            if (left.DefaultAttributes == null && right.DefaultAttributes == null)
                return true;

            if (left.DefaultAttributes == null || right.DefaultAttributes == null)
                return false;

            if (!left.DefaultAttributes.Equals(right.DefaultAttributes))
                return false;

            return true;
        }
    }
}
