/*
 * Gives quote fields a numeric identity: equality, hashing and ordering all go through FieldID,
 * and the display name is looked up in Constants.QuoteFieldDictionary through Info. Static helpers
 * sort raw ids into ranges: quote ids 1 to 300, finance ids whose low 12 bits fall in 301 to 2101,
 * local ids 900000 to 901000, and one more fixed span. QuoteField keeps its own FieldID, DataType
 * and DisplayName, which hide those of the abstract Field base, and its constructor fills both
 * copies with the same values.
 */
using System;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public class QuoteField : Field
    {
        #region 操作符重载
        /// <summary>
        /// Only the one listed id is replaced, and every other id is returned unchanged.
        /// </summary>
        public static int GetRealId(int id)
        {
            if (id == 3902222)
            {
                id = 55;
            }

            return id;
        }

		/// <summary>
		/// The lower bound is exclusive, so id 0 is not a quote id and the range is 1 to 300.
		/// </summary>
		public static bool IsHqId(uint id)
		{
			if (id > HQ_BEGIN && id <= HQ_END)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 财务数据ID取低12位后的范围是301~2101
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static bool IsFinanceId(uint id)
		{
			// The masks keep only the low 12 bits. For example, 0x1000 + 500 = 4596 masks to 500,
			// which lies in 301 to 2101 and so counts as a finance id.
			long masked_id = 0xFFFF8FFF & id & 0x0000FFFF & ~0x00008000;
			if (masked_id >= FINANCE_BEGIN && masked_id <= FINANCE_END)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 财务数据起始ID(301)
		/// </summary>
		public static uint FINANCE_BEGIN
		{
			get { return HQ_END + 1; }
		}

		/// <summary>
		/// 财务数据结束ID（2101）
		/// </summary>
		public static uint FINANCE_END
		{
			// 301 + 1800 = 2101. Both bounds are derived from HQ_END, so changing HQ_END moves the
			// finance range.
			get { return FINANCE_BEGIN + 1800; }
		}

		/// <summary>
		/// 行情字段起始ID(0)
		/// </summary>
		public static uint HQ_BEGIN { get; } = 0;

		/// <summary>
		/// 行情字段结束ID (300)
		/// </summary>
		public static uint HQ_END { get; } = 300;


		public FieldDataType DataType { get; }

        public string DisplayName
        {
            get
            {
                // Info never returns null, but an unknown field gives a QuoteFieldInfo with no
                // Name, so the name falls back to empty.
                if (Info.Name == null)
                {
                    return string.Empty;
                }
                return Info.Name.Zh_Cn;
            }
            set
            {

            }
        }

        public string UniqueName
        {
            get
            {
                return this.DisplayName;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, so 900000 and 901000 are both local.
        /// </summary>
        public bool IsLocal()
        {
            if (FieldID >= 900000 && FieldID <= 901000)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An inclusive range check on the raw id; it does not look at FieldID.
        /// </summary>
        public static bool IsIwencaiId(int id)
        {
            if (id >= 33619968 && id <= 0x7FFF0000)
            {
                return true;
            }
            return false;
        }

        public override bool IsBad
        {
            get
            {
                return FieldID == 0;
            }
        }

        public QuoteField(uint field_id, string display_name = "", FieldDataType data_type = FieldDataType.UserDefined)
            : base(field_id, display_name, data_type)
        {
            this.DisplayName = display_name;
            this.DataType = data_type;
            this.FieldID = field_id;
        }

        public override string ToString()
        {
            return string.Format("Field_{0}", FieldID);
        }

		/// <summary>
		/// TryGetValue matches this field by key equality, and a missing entry yields a fresh empty
		/// QuoteFieldInfo rather than null.
		/// </summary>
		public QuoteFieldInfo Info
		{
			get
			{
				QuoteFieldInfo info;
				Constants.QuoteFieldDictionary.TryGetValue(this, out info);
				if(info == null)
				{
					return new QuoteFieldInfo();
				}
				return info;
			}
		}
		#region 接口及操作符重载 IEquatable<QuoteField>, IComparable, ==, !=
		public override bool Equals(object obj)
        {
            if (obj is QuoteField)
            {
                QuoteField tmp = (QuoteField)obj;
                return tmp.FieldID == FieldID;
            }

            return false;
        }
        /// <summary>
        /// Two nulls are equal. A non-null left goes to Equals, which returns false for a null
        /// right. A null left with a non-null right falls to false.
        /// </summary>
        public static bool operator ==(QuoteField left, QuoteField right)
        {
            if ((object)left != null && (object)left != null)
                return left.Equals(right);
            else if ((object)left == null && (object)right == null)
            {
                return true;
            }
            else
                return false;
        }

        public static bool operator !=(QuoteField left, QuoteField right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Hashing on FieldID alone agrees with Equals, so fields with the same id collide in
        /// dictionaries as intended.
        /// </summary>
        public override int GetHashCode()
        {
            return this.FieldID.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Compares the id with the FieldID of another QuoteField, or else with the object passed in.
            QuoteField other = obj as QuoteField;
            if (other != null)
            {
                return FieldID.CompareTo(other.FieldID);
            }
            // uint.CompareTo(object) returns 1 for null and throws ArgumentException for anything
            // that is not a uint.
            return FieldID.CompareTo(obj);
        }
        #endregion

        public uint FieldID { get; }
		#endregion
	}


	public class QuoteFieldInfo
	{
		/// <summary>
		/// 多种语言字段名称
		/// </summary>
		public MuiString Name
		{
			get;set;
		}
	}

	/// <summary>
	/// Base identity for fields: two Field objects are equal when they are the same reference or
	/// share a FieldID, and they sort by FieldID.
	/// </summary>
	public abstract class Field : IComparable
	{
        #region

        public uint FieldID { get; }

        public string DisplayName { get; set; }

        public bool IsLocal()
        {
            if (FieldID >= 900000 && FieldID <= 901000)
            {
                return true;
            }
            return false;
        }
        public FieldDataType DataType { get; }

        #endregion

        protected Field(uint id, string name, FieldDataType datatype)
        {
            FieldID = id;
            DisplayName = name;
            DataType = datatype;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        // override object.Equals
        public override bool Equals(object obj)
        {
            var other_field = obj as Field;
            if (other_field == null)
            {
                return false;
            }

            // Field does not overload ==, so this is a reference check and a fast path before the
            // id comparison.
            if (this == other_field)
            {
                return true;
            }
            else
            {
                return FieldID == other_field.FieldID;
            }
        }

        // override object.GetHashCode
        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            var other_field = obj as Field;
            // A non-Field, including null, sorts as -1, so this instance goes before it.
            if (other_field == null)
            {
                return -1;
            }
            return FieldID.CompareTo(other_field.FieldID);
        }
        public virtual bool IsBad
        {
            get
            {
                return FieldID == 0;
            }
        }
    }
}
