/*
 * Base class for field descriptors identified by a numeric id. Equality, hashing and ordering all
 * go through FieldID, while subclasses supply FieldUniqueID and may override Info and IsBad. Query
 * turns a non-empty question text into an IwencaiField, so callers can hold any field kind through
 * this base type.
 */
#region Using Directives

using System;
using System.ComponentModel;

using Weldalio.Core.Data;

#endregion

namespace Weldalio.Core
{
	public abstract class Field : IComparable
    {
	    private readonly UInt32 m_id;
        private String m_displayName;

        public abstract string FieldUniqueID { get; }

        public uint FieldID { get { return m_id; } }

        public string DisplayName
        {
            get {
                return m_displayName;
            }
            set {
                m_displayName = value;
            }
        }

        /// <summary>
        /// The field a Wencai question asks for (a menu entry's question text); null for no text.
        /// </summary>
        public static Field Query(string question)
        {
            return string.IsNullOrEmpty(question) ? null : IwencaiField.from_ui_text(question);
        }

        /// <summary>
        /// True only when FieldID lies in the inclusive range 900000 to 901000; both bounds count
        /// as local.
        /// </summary>
        public bool IsLocal()
        {
            if (FieldID >= 900000 && FieldID <= 901000)
                return true;
            return false;
        }
        /// <summary>
        /// Reads through the virtual Info, so a subclass that overrides Info decides where the
        /// value type comes from.
        /// </summary>
        public Type ValueType { get { return this.Info.ValueType; } }

        public virtual WeldalioFieldInfo Info { get { return this._info; } }
        private readonly WeldalioFieldInfo _info;

        public FieldDataType DataType { get { return _dataType; } }
        private readonly FieldDataType _dataType;

        private Type _srcToDestType = typeof(string);

        protected Field(UInt32 id, String name, FieldDataType datatype)
		{
            m_id = id;
		    DisplayName = name;
			_dataType = datatype;			
		}

        public override string ToString()
        {
            return DisplayName;
        }

        public override bool Equals(object obj)
        {
            // Any non-Field, including null, is unequal. Two distinct instances with the same
            // FieldID are equal here regardless of display name.
            if (!(obj is Field))
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;
            else
                return FieldID == (obj as Field).FieldID;
        }

        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }

        /// <summary>
        /// Returns -1 for null or any non-Field, so this field sorts before it; otherwise orders by
        /// FieldID ascending.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is Field))
                return -1;
            return FieldID.CompareTo(((Field)obj).FieldID);

        }

        public virtual bool IsBad
        {
            // A FieldID of zero marks the field as bad.
            get { return FieldID==0; }
        }
    }
}
