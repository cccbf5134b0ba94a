/*
 * Represents one data field as a Field keyed by a numeric ID, with display settings layered on
 * top. Every public constructor chains to the one-argument form, which gets the base name from
 * id_name_map through PropertyOfID and always uses the Text data type. Equality, hashing and the
 * == and != operators compare FieldID only, so two instances with the same ID but different
 * colours or texts count as equal. FromID is the checked way to create a field, refusing IDs
 * absent from the map.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;

using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;

namespace Module.LimitupGene
{
    public class GeneField : Field
    {
        /// <summary>
        /// Yields, for example, "GeneField_3" for ID 3, regardless of the name or display settings.
        /// </summary>
        public override string FieldUniqueID => string.Format("GeneField_{0}", FieldID);

        public bool Equals(Field other)
        {
            return (object)other != null && this.FieldID == other.FieldID;
        }

        public override int GetHashCode()
        {
            return this.FieldID.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal, and one null against a non-null is unequal; the casts to object
        /// keep the null checks from recursing into this operator.
        /// </summary>
        public static bool operator ==(GeneField lhs, GeneField rhs)
        {
            if ((object)lhs != null && (object)rhs != null)
                return lhs.FieldID == rhs.FieldID;
            if ((object)lhs == null && (object)rhs == null)
                return true;
            return false;
        }

        public static bool operator !=(GeneField lhs, GeneField rhs)
        {
            if ((object)lhs != null && (object)rhs != null)
                return lhs.FieldID != rhs.FieldID;
            if ((object)lhs == null && (object)rhs == null)
                return false;
            return true;
        }

        public GeneField(uint id) : this(id, PropertyOfID(id))
        {
        }

        /// <summary>
        /// Stays WHITE unless the three-argument constructor or the RenderColor setter changes it.
        /// </summary>
        private FieldValueColor _renderColor = FieldValueColor.WHITE;

        private GeneField(uint id, Tuple<string, FieldDataType> property) : base(id, property.Item1, property.Item2)
        {

        }
        public GeneField(uint id, string color) : this(id)
        {
            this.Color = color;
        }

        public GeneField(uint id, string showtext, FieldValueColor color) : this(id)
        {
            this.ShowTextKey = showtext;
            this.RenderColor = color;
        }

        public static Dictionary<uint, string> id_name_map = new Dictionary<uint, string>
        {
            {0, "id"},
            {1, "stock_code"},
            {2, "stock_name"},
            {3, "limitup_times"},
            {4, "natural_limitup_times"},
            {5, "hit_times"},
            {7, "high_probability"},
            {8, "average_openincome"},
            {9, "nextday_rise_rate"},
            {10, "avg_rise_rate"},
            {12, "created_at"},
            {13, "updated_at"},
            {14, "last_year"},
            {15, "success_percent"},
            {16, "limitup.date"},
            {17, "limitup.desc"},
            {18, "limitup.reason"}
        };

        private static Tuple<string, FieldDataType> PropertyOfID(uint id)
        {
            string text;
            // Unmapped IDs such as 6 or 11 leave text null, so they fall back to "<Property>"
            // instead of failing.
            id_name_map.TryGetValue(id, out text);
            if (text == null)
            {
                text = "<Property>";
            }
            return new Tuple<string, FieldDataType>(text, FieldDataType.Text);
        }

        /// <summary>
        /// Unlike new GeneField(id), this returns null for IDs not in id_name_map: FromID(6) gives
        /// null, while FromID(3) gives a field named "limitup_times".
        /// </summary>
        public static GeneField FromID(uint id)
        {
            string text;
            GeneField.id_name_map.TryGetValue(id, out text);
            if (text == null)
            {
                return null;
            }
            return new GeneField(id);
        }

        public string ShowTextKey { get; set; }
        public string Color { get; set; }

        public FieldValueColor RenderColor
        {
            get { return this._renderColor; }
            set { this._renderColor = value; }
        }
        public string ExtendUnit { get; set; }
    }
}
