/*
 * Gives every field a numeric id, a name and a data type, and bases all identity on the id.
 * Equality, both hash methods and ordering read only id, so two fields with one id but different
 * names are equal and sort together. The name is held in one private field that both UniqueName
 * and DisplayName read. IsBad flags a field whose id is zero or whose name is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weldalio.Sdk {
    /// <summary>
    ///     The base class of all field.
    /// </summary>
    public abstract class Field : IVerifyable, IEquatable<Field>,
IComparable, IEqualityComparer<Field> {
        #region IVerifyable Members
        /// <summary>
        ///     Field is bad if it contains bad name
        /// </summary>
        public bool IsBad {
            // A field with id 0, or with a null or empty name, is bad; id 5 named "Price" is not.
            get { return String.IsNullOrEmpty(unique_name) || 0 == id; }
        }
        #endregion
        /// <summary>
        ///     The identifier of the field.
        /// </summary>
        public UInt32 id {
            get;
            private set;
        }

        /// <summary>
        ///     Diaplay name of the field.
        /// </summary>
        public String DisplayName {
            get { return unique_name; }
            // Setting the display name overwrites the single stored name, so UniqueName and
            // ToString change with it.
            set { unique_name = value;}
        }

        public bool IsLocal()
        {
            // Bounds are inclusive: ids 900000 and 901000 are local, 901001 is not.
            if ((id >= 900000) && (id <= 901000))
                return true;

            return false;
        }
        /// <summary>
        ///     Unique name of the field
        /// </summary>
        public virtual String UniqueName {
            get { return unique_name; }
        }

        public DataType datatype {
            get;
            private set;
        }

        protected Field(UInt32 id, String name, DataType datatype) {
            this.id = id;
            this.unique_name = name;
            this.datatype = datatype;
        }

        #region Object members
        public override string ToString() {
            return unique_name;
        }

        public override bool Equals(object obj) {
            if ( ! (obj is Field) )
                return false;
            return Equals((Field)obj);
        }

        public override int GetHashCode() {
            return id.GetHashCode();
        }

        public int GetHashCode(Field obj) {
            return obj.GetHashCode();
        }
        #endregion

        #region Compare / Equal
        public virtual bool Equals(Field other) {
            if (other == null)
                return false;
            if (this == other)
                return true;
            return ( this.id == other.id );
        }

        public bool Equals(Field x, Field y) {
            if ( x == y )
                return true;

            if ( (null == x) || (null == y) )
                return false;

            return x.id == y.id;
        }

        public int CompareTo(Object obj) {
            // Anything that is not a Field, null included, yields -1.
            if ( ! (obj is Field) )
                return -1;

            return CompareTo((Field)obj);
        }

        public int CompareTo(Field other) {
            return this.id.CompareTo(other.id);
        }
        #endregion
        private String unique_name;
    }
}
