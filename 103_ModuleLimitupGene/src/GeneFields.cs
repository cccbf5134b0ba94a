/*
 * Builds shared GeneField instances once, when the class is first used, so other code can reuse
 * them instead of constructing its own. Plain fields carry only their mapped name. Count fields
 * also set Color, the next-day group sets a text key, a RenderColor and a "%" unit, and the
 * limit-up group gets an empty text key with RED. Because equality goes by ID, a copy made
 * elsewhere with the same ID compares equal to these.
 */
using System.Collections.Generic;

using Weldalio.Sdk.ModuleModel;

namespace Module.LimitupGene
{
    public static class GeneFields
    {
        public static GeneField field_id = new GeneField(0);
        public static GeneField field_stock_code = new GeneField(1);
        public static GeneField field_stock_name = new GeneField(2);

        /// <summary>
        /// The string constructor sets Color only, so RenderColor stays at its WHITE default.
        /// </summary>
        public static GeneField field_limitup_times = new GeneField(3, "Brush.Macro");
        public static GeneField field_fyz_limitup_times = new GeneField(4, "Brush.Macro");
        public static GeneField field_hit_times = new GeneField(5, "Brush.Macro");
        public static GeneField field_success_percent = new GeneField(15, "Brush.Macro")
        {
            ExtendUnit = "%", //百分比
        };

        /// <summary>
        /// The three-argument constructor runs first; the object initializer then sets ExtendUnit
        /// on the finished instance.
        /// </summary>
        public static List<GeneField> fileds_nextday = new List<GeneField>
        {
            new GeneField(7, "LimitupGene.HighStartPercent",FieldValueColor.NEGATIVE_PRIMARY)
            {
                ExtendUnit = "%", //百分比
            },
            new GeneField(8, "LimitupGene.HighStartAverage", FieldValueColor.NEGATIVE_SECONDARY)
            {
                ExtendUnit = "%", //百分比
            },
            new GeneField(9, "LimitupGene.RisePercentage",FieldValueColor.NEGATIVE_PRIMARY)
            {
                ExtendUnit = "%", //百分比
            },
            new GeneField(10, "LimitupGene.AverageRise", FieldValueColor.NEGATIVE_SECONDARY)
            {
                ExtendUnit = "%", //百分比
            },
        };

        /// <summary>
        /// IDs 16 to 18 map to dotted names such as "limitup.date", and their ShowTextKey is set to
        /// an empty string rather than left null.
        /// </summary>
        public static List<GeneField> filed_limitup = new List<GeneField>
        {
            new GeneField(16, "", FieldValueColor.RED),
            new GeneField(17, "", FieldValueColor.RED),
            new GeneField(18, "", FieldValueColor.RED),
        };

        public static GeneField field_created_at = new GeneField(12);
        public static GeneField field_updated_at = new GeneField(13);
        public static GeneField field_last_year = new GeneField(14);
    }
}
