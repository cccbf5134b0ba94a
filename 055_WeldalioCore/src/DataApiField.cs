/*
 * Defines market-data fields identified by an index id and a set of string attributes, layered on
 * QuoteField's numeric field id, display name, data type and trade class. A DataApiField's
 * equality and hash use only IndexId and DefaultAttributes, so two instances with different field
 * ids but the same index and attributes compare equal and hash alike. DataApiFieldDefinition is a
 * separate mutable holder of the same descriptive values, with no field id.
 */
using System;
using Weldalio.Core.Data;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core
{
    /// <summary>
    /// 行情
    /// </summary>
    public class DataApiField : QuoteField
    {
        private string indexId;
        private Dictionary<string, string> defaultAttributes;
        public string IndexId
        {
            get { return indexId; }
            set { indexId = value; }
        }

        public Dictionary<string, string> DefaultAttributes
        {
            get { return defaultAttributes; }
            set { defaultAttributes = value; }
        }

        public DataApiField(string indexId, uint fieldId, string displayName = DataModelConstants.UserDefine, FieldDataType dataType = FieldDataType.UserDefined, TradeClass tradeClass = TradeClass.Intraday) : base(fieldId, displayName, dataType, tradeClass)
        {
            this.IndexId = indexId;
            // Always starts with an empty attribute set, which hashes the same as a null set but
            // does not compare equal to one.
            this.DefaultAttributes = new Dictionary<string, string>();
        }

        public DataApiField(string indexId, uint fieldId, Dictionary<string, string> defaultAttributes, string displayName = DataModelConstants.UserDefine, FieldDataType dataType = FieldDataType.UserDefined, TradeClass tradeClass = TradeClass.Intraday) : base(fieldId, displayName, dataType, tradeClass)
        {
            this.IndexId = indexId;
            // A null argument becomes an empty dictionary. Otherwise the caller's dictionary is
            // stored by reference, so later changes to it change this field's equality and hash.
            this.DefaultAttributes = defaultAttributes ?? new Dictionary<string, string>();
        }

        public override WeldalioFieldInfo Info
        {
            get
            {
                // A missing entry leaves data null, so a new default WeldalioFieldInfo is returned
                // instead of null; that default is not stored back into the dictionary.
                DataModelConstants.DataApiFieldDictionary.TryGetValue(this, out WeldalioFieldInfo data);
                if (data == null)
                {
                    data = new WeldalioFieldInfo();
                }
                return data;
            }
        }

        #region Equality members
        public override bool Equals(object obj)
        {
            if (obj is DataApiField other)
            {
                return Equals(this, other);
            }

            // For any object that is not a DataApiField, the base QuoteField comparison decides.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            var hash = (this.IndexId?.GetHashCode() ?? 0);
            
            // 加入对 DefaultAttributes 的哈希计算，确保相同内容的字典生成相同的哈希值
            if (DefaultAttributes != null && DefaultAttributes.Count > 0)
            {
                // 对字典排序后计算哈希值，避免因元素顺序不同导致哈希值不同
                var sortedAttributes = DefaultAttributes.OrderBy(kvp => kvp.Key);
                
                foreach (var kvp in sortedAttributes)
                {
                    hash = hash * 31 + (kvp.Key?.GetHashCode() ?? 0);
                    hash = hash * 31 + (kvp.Value?.GetHashCode() ?? 0);
                }
            }
            
            return hash;
        }

        public static bool operator ==(DataApiField left, DataApiField right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DataApiField left, DataApiField right)
        {
            return !Equals(left, right);
        }

        private static bool Equals(DataApiField a, DataApiField b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (a is null || b is null)
                return false;

            if (!String.Equals(a.IndexId, b.IndexId, StringComparison.Ordinal))
                return false;

            if (a.DefaultAttributes == null && b.DefaultAttributes == null)
                return true;

            if (a.DefaultAttributes == null || b.DefaultAttributes == null)
                return false;

            // Compare dictionaries - need same count and same key-value pairs
            if (a.DefaultAttributes.Count != b.DefaultAttributes.Count)
                return false;

            // With equal counts, every key of a must exist in b with an ordinally equal value;
            // because dictionary keys are unique, this also rules out extra keys in b.
            foreach (var kvp in a.DefaultAttributes)
            {
                if (!b.DefaultAttributes.TryGetValue(kvp.Key, out var otherValue))
                    return false;

                if (!String.Equals(kvp.Value, otherValue, StringComparison.Ordinal))
                    return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// 行情
    /// </summary>
    public class DataApiFieldDefinition
    {
        private string indexId;
        private string displayName = DataModelConstants.UserDefine;
        /// <summary>
        /// Unlike DataApiField, Attributes starts null here and nothing replaces a null with an
        /// empty set. Display name, data type and trade class default to UserDefine, UserDefined
        /// and Intraday, matching DataApiField's constructor defaults.
        /// </summary>
        private Dictionary<string, string> attributes;
        private FieldDataType dataType = FieldDataType.UserDefined;
        private TradeClass tradeClass = TradeClass.Intraday;

        public string IndexId
        {
            get { return indexId; }
            set { indexId = value; }
        }

        public Dictionary<string, string> Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }
        public FieldDataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }
        public TradeClass TradeClass
        {
            get { return tradeClass; }
            set { tradeClass = value; }
        }
    }
}
