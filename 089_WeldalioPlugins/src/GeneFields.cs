/*
 * Holds shared GeneField instances for the gene table's columns, each built from a fixed ID. IDs
 * 3, 4, 5 and 15 get the DataFieldValue brush key as their Color string. The four next-day fields,
 * IDs 7 to 10, carry show-text keys, render colors and a percent unit. Since these are settable
 * statics, replacing one changes it for every reader.
 */
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public static class GeneFields
    {
        public static GeneField field_id { set; get; } = new GeneField(0);
        public static GeneField field_stock_code { set; get; } = new GeneField(1);
        public static GeneField field_stock_name { set; get; } = new GeneField(2);
        public static GeneField field_limitup_times { set; get; } = new GeneField(3, BrushKeys.DataFieldValue);
        public static GeneField field_fyz_limitup_times { set; get; } = new GeneField(4, BrushKeys.DataFieldValue);
        public static GeneField field_hit_times { set; get; } = new GeneField(5, BrushKeys.DataFieldValue);
        /// <summary>
        /// ExtendUnit is set by the object initializer after the (id, color) constructor has run.
        /// </summary>
        public static GeneField field_success_percent { set; get; } = new GeneField(15, BrushKeys.DataFieldValue) { ExtendUnit = "%" };

        /// <summary>
        /// List order is the order readers receive these four fields; HighDown and HighUp alternate
        /// from ID 7 to 10.
        /// </summary>
        public static System.Collections.Generic.List<GeneField> fileds_nextday { set; get; } = new System.Collections.Generic.List<GeneField>()
        {
            new GeneField(7, "LimitupGene.HighStartPercent", Sdk.ModuleModel.FieldValueColor.HighDown){ ExtendUnit = "%" },
            new GeneField(8, "LimitupGene.HighStartAverage", Sdk.ModuleModel.FieldValueColor.HighUp){ ExtendUnit = "%" },
            new GeneField(9, "LimitupGene.RisePercentage", Sdk.ModuleModel.FieldValueColor.HighDown){ ExtendUnit = "%" },
            new GeneField(10, "LimitupGene.AverageRise", Sdk.ModuleModel.FieldValueColor.HighUp){ ExtendUnit = "%" },
        };

        
        public static GeneField field_created_at { set; get; } = new GeneField(12);
        public static GeneField field_updated_at { set; get; } = new GeneField(13);
        public static GeneField field_last_year { set; get; } = new GeneField(14);
    }
}
