/*
 * Defines the module that supplies the LimitupGene widget, and the GeneField type whose numeric
 * IDs identify columns and values. GeneField identity rests on FieldID alone: equality, hash code,
 * == and FieldUniqueID all use it. Names come from id_name_map and every field is typed String.
 * GeneFields holds ready-made instances, some carrying a brush key, a show-text key, a render
 * colour or a "%" unit.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    public class LimitupGeneModule : ViewableModule
    {
        public LimitupGeneModule()
        {
        }

        public override string WidgetKey => WidgetKeys.LimitupGene;

        /// <summary>
        /// Each call makes a new widget bound to this module.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new LimitupGeneWidget(this);
        }
    }

    public class GeneField : Field
    {
        /// <summary>
        /// ID 3 gives "GeneField_3".
        /// </summary>
        public override string FieldUniqueID => String.Format("GeneField_{0}", FieldID);

        public override bool Equals(object other)
        {
            return other is GeneField otherField && FieldID == otherField.FieldID;
        }

        public override int GetHashCode()
        {
            return FieldID.GetHashCode();
        }

        public static bool operator == (GeneField lhs, GeneField rhs)
        {
            // Two nulls compare equal and a single null unequal, without calling Equals.
            if (!(lhs is null) && !(rhs is null))
                return lhs.FieldID == rhs.FieldID;
            else if (lhs is null && rhs is null)
                return true;
            return false;
        }

        public static bool operator != (GeneField lhs, GeneField rhs)
        {
            if (!(lhs is null) && !(rhs is null))
                return lhs.FieldID != rhs.FieldID;
            else if (lhs is null && rhs is null)
                return false;
            return true;
        }

        /// <summary>
        /// Name and type are resolved through PropertyOfID before the base constructor runs.
        /// </summary>
        public GeneField(uint id) : this(id, PropertyOfID(id))
        {
        }

        private FieldValueColor _renderColor = FieldValueColor.Normal;

        private GeneField(uint id, Tuple<string, FieldDataType> property) : base(id, property.Item1, property.Item2)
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

        /// <summary>
        /// Public and mutable; PropertyOfID and FromID both read it, so later changes affect both.
        /// IDs 6 and 11 have no entry.
        /// </summary>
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
            {16, "limitup.date" },
            {17, "limitup.desc" },
            {18, "limitup.reason" },
        };

		private static Tuple<string, FieldDataType> PropertyOfID(uint id)
		{
			// Unknown IDs, such as 6, still build a field named "<Property>"; the data type is
			// String for every ID.
			id_name_map.TryGetValue(id, out string name);
			if (name == null)
				name = "<Property>";
			return new Tuple<string, FieldDataType>(name, FieldDataType.String);
		}

		public static GeneField FromID(uint id)
		{
			// Unlike the public constructor, returns null for unmapped IDs, so callers such as
			// GridModel.SetData can receive a null field.
			id_name_map.TryGetValue(id, out string name);
			if (name == null)
				return null;
			return new GeneField(id);
		}

		public string ShowTextKey { get; set; }

        public string Color { get; set; }
        
        public FieldValueColor RenderColor { get => _renderColor; set => _renderColor = value; }
        
        public string ExtendUnit { get; set; }
    }

    public static class GeneFields
    {
        public static GeneField field_id = new GeneField(0);

        public static GeneField field_stock_code = new GeneField(1);

        public static GeneField field_stock_name = new GeneField(2);

        /// <summary>
        /// The brush key is passed as the Color string.
        /// </summary>
        public static GeneField field_limitup_times = new GeneField(3, BrushKeys.DataFieldValue);

        public static GeneField field_fyz_limitup_times = new GeneField(4, BrushKeys.DataFieldValue);

        public static GeneField field_hit_times = new GeneField(5, BrushKeys.DataFieldValue);

        /// <summary>
        /// ExtendUnit "%" marks a percentage value.
        /// </summary>
        public static GeneField field_success_percent = new GeneField(15, BrushKeys.DataFieldValue) { ExtendUnit = "%" };

        /// <summary>
        /// Each entry pairs a show-text key with an Apc render colour and a percent unit.
        /// </summary>
        public static List<GeneField> fileds_nextday = new List<GeneField>()
        {
            new GeneField(7, "LimitupGene.HighStartPercent", FieldValueColor.Apc1) { ExtendUnit = "%" },
            new GeneField(8, "LimitupGene.HighStartAverage", FieldValueColor.Apc2) { ExtendUnit = "%" },
            new GeneField(9, "LimitupGene.RisePercentage", FieldValueColor.Apc1) { ExtendUnit = "%" },
            new GeneField(10, "LimitupGene.AverageRise", FieldValueColor.Apc2) { ExtendUnit = "%" },
        } ;

        /// <summary>
        /// Empty show text and Undefined render colour.
        /// </summary>
        public static List<GeneField> filed_limitup = new List<GeneField>()
        {
            new GeneField(16, "", FieldValueColor.Undefined) ,
            new GeneField(17, "", FieldValueColor.Undefined) ,
            new GeneField(18, "", FieldValueColor.Undefined) ,
        };

        public static GeneField field_created_at = new GeneField(12);

        public static GeneField field_updated_at = new GeneField(13);

        public static GeneField field_last_year = new GeneField(14);
    }
}
