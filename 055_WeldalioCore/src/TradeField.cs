/*
 * A field identified by FieldID alone, whose metadata comes from
 * DataModelConstants.TradeFieldDictionary. Equality, the operators and hashing all use FieldID
 * only, which lets Info find its entry through a temporary key instance.
 */
#region Using Directives

using System;

using Weldalio.Core.Data;

#endregion

namespace Weldalio.Core
{
	public class TradeField : Field
    {
        public override string FieldUniqueID
        {
            get { return string.Format(Resources.StringTable.GetString106(), FieldID.ToString()); }
        }
        public TradeField(UInt32 id, String name, FieldDataType type = FieldDataType.UserDefined)
            : base(id, name, FieldDataType.UserDefined)
        {
        }
        /// <summary>
        /// Hides rather than overrides the base Info, so code holding a Field reference reads the
        /// base property instead. The temporary TradeField matches any dictionary key with the same
        /// FieldID, since equality ignores the name; a missing entry yields an empty info.
        /// </summary>
        public WeldalioFieldInfo Info
        {
            get
            {
                TradeField tmp = new TradeField(this.FieldID, Resources.StringTable.GetString7(), FieldDataType.UserDefined);
                WeldalioFieldInfo info;
                Data.DataModelConstants.TradeFieldDictionary.TryGetValue(tmp, out info);
                if (info == null)
                {
                    return new WeldalioFieldInfo();
                }
                return info;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is TradeField)
            {
                TradeField key = (TradeField)obj;
                // Binds to the private static overload, which compares FieldID only.
                return Equals(this, key);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }

        public static bool operator ==(TradeField left, TradeField right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TradeField left, TradeField right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise only FieldID counts.
        /// </summary>
        private static bool Equals(TradeField a, TradeField b)
        {
            if ((object)a != null && (object)b != null)
            {
                return a.FieldID == b.FieldID;
            }
            if ((object)a == null && (object)b == null)
            {
                return true;
            }
            return false;
        }

        public int CompareTo(object obj)
        {
            // Compares FieldID with another field's id, or else with the argument object itself.
            if (obj is TradeField)
            {
                return FieldID.CompareTo(((TradeField)obj).FieldID);
            }
            return FieldID.CompareTo(obj);

        }
    }
}
