/*
 * Describes a table field identified by a numeric ID. Its name comes from a static ID-to-name map
 * and its data type is always String. Every public constructor passes through the private one that
 * takes the looked-up (name, type) pair. The overloads add either a color string, or a show-text
 * key with a render color. Equals, GetHashCode and both operators compare only FieldID, so two
 * instances with the same ID but different colors or units count as equal. FromID returns null for
 * an unmapped ID, while the public constructor accepts any ID.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;

namespace Weldalio.Plugins
{
    public class GeneField : Field
    {
        /// <summary>
        /// Built from FieldID, so field 3 yields "GeneField_3".
        /// </summary>
        public override string FieldUniqueID => string.Format("GeneField_{0}", FieldID);

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            var other = obj as GeneField;
            // A non-GeneField argument makes other null; the uint is then compared with a null
            // uint?, which gives false.
            return this.FieldID == other?.FieldID;
        }


        public override int GetHashCode()
        {
            return base.FieldID.GetHashCode();
        }

        public static bool operator ==(GeneField lhs, GeneField rhs)
        {
            // Two null references are equal, and a single null is unequal to any instance.
            if (lhs is null || rhs is null)
                return (lhs is null && rhs is null);
            else
                return lhs.FieldID == rhs.FieldID;
        }

        public static bool operator !=(GeneField lhs, GeneField rhs)
        {
            if (lhs is null || rhs is null)
                return (!(lhs is null) || !(rhs is null));
            else
                return !(lhs.FieldID == rhs.FieldID);
        }

        /// <summary>
        /// IDs 6 and 11 have no entry, so FromID returns null for them and the constructor names
        /// them "&lt;Property&gt;".
        /// </summary>
        static System.Collections.Generic.Dictionary<uint, string> id_name_map = new System.Collections.Generic.Dictionary<uint, string>
        {
            { 0, "id"},
            { 1, "stock_code" },
            { 2, "stock_name" },
            { 3, "limitup_times" },
            { 4, "natural_limitup_times" },
            { 5, "hit_times" },
            { 7, "high_probability" },
            { 8, "average_openincome" },
            { 9, "nextday_rise_rate" },
            { 10, "avg_rise_rate" },
            { 12, "created_at" },
            { 13, "updated_at" },
            { 14, "last_year" },
            { 15, "success_percent" },
            { 16, "limitup.date" },
            { 17, "limitup.desc" },
            { 18, "limitup.reason" },
        };

        /// <summary>
        /// The name and type are resolved before the base constructor runs; for example, ID 3
        /// becomes ("limitup_times", String).
        /// </summary>
        public GeneField(uint id) : this(id, PropertyOfID(id))
        {
        }

        public FieldValueColor RenderColor { get; set; } = FieldValueColor.None;

        GeneField(uint id, System.Tuple<string, Core.FieldDataType> property) : base(id, property.Item1, property.Item2)
        {
        }

        public GeneField(uint id, string color) : this(id)
        {
            Color = color;
        }

        public GeneField(uint id, string showtext, FieldValueColor color) : this(id)
        {
            ShowTextKey = showtext;
            RenderColor = color;
        }

        public string ShowTextKey { set; get; }

        /// <summary>
        /// Every field is typed as String here, whatever its content.
        /// </summary>
        static System.Tuple<string, Core.FieldDataType> PropertyOfID(uint id)
        {
            // On a miss TryGetValue leaves name null, which triggers the placeholder below.
            id_name_map.TryGetValue(id, out var name);
            if (name == null)
            {
                name = "<Property>";
            }

            var FieldDataType = global::Weldalio.Core.FieldDataType.String;
            return new System.Tuple<string, Weldalio.Core.FieldDataType>(name, FieldDataType);
        }

        public static GeneField FromID(uint id)
        {
            id_name_map.TryGetValue(id, out var name);
            if (name != null)
            {
                // The constructor looks the mapped name up again from the ID and uses it as the
                // field name.
                return new GeneField(id);
            }
            else
            {
                return null;
            }
        }

        public string Color { set; get; }

        public string ExtendUnit { get; set; }
    }
}
