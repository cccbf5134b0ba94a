/*
 * A field identified by FieldID together with a trade class, with its metadata looked up in
 * DataModelConstants.QuoteFieldDictionary. Equality, the == and != operators and dictionary lookup
 * all go through the private static Equals, which compares both id and trade class, while the hash
 * uses the id alone. DisplayName is computed from the looked-up info and the current core language
 * rather than stored.
 */
#region Using Directives

using System;
using System.ComponentModel;

using Weldalio.Core.Data;

#endregion

namespace Weldalio.Core
{
	public partial class QuoteField : Field
    {
        /// <summary>
        /// Kept alongside the base class's value: the constructor stores the same data type in both
        /// places, and it does the same for id and FieldID.
        /// </summary>
        private readonly FieldDataType _dataType;
        private readonly UInt32 id;
        public override string FieldUniqueID
        {
            get { return string.Format(Resources.StringTable.GetString104(), FieldID.ToString(), ((int)FieldTradeClass).ToString()); }
        }
        public FieldDataType DataType { get { return _dataType; } }

		/// <summary>
		/// Returns empty when the info has no name. For Zh_Cn and En_Us, a name equal to a
		/// particular string-table value falls back to the name passed to the base constructor.
		/// Languages the switch does not match get the Zh_Cn name. The setter discards values.
		/// </summary>
		public string DisplayName { 
            get {
                if (this.Info.Name == null)
                {
                    return string.Empty;
                }
                string localizedName = this.Info.Name.Zh_Cn;
                switch (WeldalioCoreLanguage.Current)
                {
                    case LanguageKey.Zh_Cn:
                        localizedName = this.Info.Name.Zh_Cn == Resources.StringTable.GetString23() ? base.DisplayName : this.Info.Name.Zh_Cn;
                        break;
                    case LanguageKey.Zh_Tw:
                        localizedName = this.Info.Name.Zh_Tw;
                        break;
                    case LanguageKey.En_Us:
                        localizedName = this.Info.Name.En_Us == Resources.StringTable.GetString24() ? base.DisplayName : this.Info.Name.En_Us;
                        break;
                    case LanguageKey.Ja_Jp:
                        localizedName = this.Info.Name.Ja_Jp;
                        break;
                }
                return localizedName;
            }
            set { } 
        }
        public string UniqueName
        {
            get { return DisplayName; }
        }
	    public QuoteField(UInt32 field_id, String display_name="",
            FieldDataType data_type=FieldDataType.UserDefined,
            TradeClass tradeclass = TradeClass.Intraday)
			: base(field_id, display_name, data_type)
		{
			this.DisplayName = display_name;
			this._dataType = data_type;
			this.id = field_id;
            this.FieldTradeClass = tradeclass;
		}
		
		public override string ToString()
		{
			return string.Format(Resources.StringTable.GetString105(), this.FieldID);
		}
        
        public TradeClass FieldTradeClass = TradeClass.Intraday;

	    public override bool IsBad
	    {
            get { return FieldID==0; }
	    }
        /// <summary>
        /// Looks this field up by its own id and trade class. A field missing from the dictionary
        /// gets a fresh, empty info, whose null Name makes DisplayName return empty.
        /// </summary>
        public override WeldalioFieldInfo Info
        {
            get
            {
                WeldalioFieldInfo info;
                Data.DataModelConstants.QuoteFieldDictionary.TryGetValue(this, out info);
                if (info == null)
                {
                    return new WeldalioFieldInfo();
                }
                return info;
            }
        }

        public override bool Equals(object obj)
        {
            QuoteField key = obj as QuoteField;
            if ((object)key == null)
            {
                return false;
            }
            // Resolves to the private two-argument overload below, not object.Equals.
            return Equals(this, key);
        }

        public static bool operator ==(QuoteField left, QuoteField right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(QuoteField left, QuoteField right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise both FieldID and FieldTradeClass must
        /// match.
        /// </summary>
        private static bool Equals(QuoteField a, QuoteField b)
        {
            if ((object)a != null && (object)b != null)
            {
                return a.FieldID == b.FieldID && a.FieldTradeClass == b.FieldTradeClass;
            }
            if ((object)a == null && (object)b == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses FieldID only, so equal fields always share a hash, while fields that differ only in
        /// trade class collide.
        /// </summary>
        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Compares FieldID with the FieldID of another QuoteField, or else with the object itself.
            QuoteField other = obj as QuoteField;
            if (other != null)
                return FieldID.CompareTo(other.FieldID);
            return FieldID.CompareTo(obj);

        }

        public UInt32 FieldID { get { return id; } }

        /// <summary>
        /// Maps the single id 3902222 to 55 and returns every other id unchanged.
        /// </summary>
        public static int GetRealId(int id)
        {
            if (id == 3902222)
            {
                id = 55;
            }

            return id;
        }
    }
}
