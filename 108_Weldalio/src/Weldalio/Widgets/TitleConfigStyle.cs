/*
 * Defines per-field title-bar settings and ready-made lists of them for several chart layouts. A
 * FieldConfig identifies its data either by QuoteField, which TitleBarConfig's field-keyed fill
 * matches, or by string name, which is matched against name-keyed reply entries. Lists with blank
 * names only reserve label pairs for positional fills. The lists are static, and the
 * FieldConfigList setter keeps the reference, so every title bar given the same preset shares one
 * list.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Widgets {
    public class FieldConfig {
        /// <summary>
        /// An empty key leaves the labels on their inherited colour; a non-empty one is applied to
        /// both the name block and the value block.
        /// </summary>
        public string ColorKey;
        public QuoteField Field;
        public string FieldName;
        public string DisplayName;
        private bool ShowValue;

        /// <summary>
        /// Leaves FieldName null, so name-keyed and overlay matching skip this entry.
        /// </summary>
        public FieldConfig(QuoteField field, string displayname = "", string color_key = "", bool show_value = true) {
            ColorKey = color_key;
            Field = field;
            DisplayName = displayname;
            ShowValue = show_value;
        }

        /// <summary>
        /// Leaves Field null, so the field-keyed fill skips this entry.
        /// </summary>
        public FieldConfig(string field_name, string displayname = "", string color_key = "", bool show_value = true) {
            ColorKey = color_key;
            FieldName = field_name;
            DisplayName = displayname;
            ShowValue = show_value;
        }
    }

    public static class TitleConfigStyle {
        /// <summary>
        /// Each entry colours its name and value labels with its own brush key. An empty display
        /// name leaves the name block blank, so only the value shows.
        /// </summary>
        public static List<FieldConfig> normal_trend = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.latest,"最新",UI.BrushKeys.DataTrendLine),
            new FieldConfig(QuoteFields.average_price,"均价",UI.BrushKeys.DataAveLine)
        };

        public static List<FieldConfig> USBeforeTrend = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.UsaBeforePrice,QuoteFields.UsaBeforePrice.GetFieldDisplayName(),UI.BrushKeys.DataTrendLine),
            new FieldConfig(QuoteFields.average_price,"均价",UI.BrushKeys.DataAveLine)
        };
        public static List<FieldConfig> USAfterTrend = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.UsaAfterPrice,QuoteFields.UsaAfterPrice.GetFieldDisplayName(),UI.BrushKeys.DataTrendLine),
            new FieldConfig(QuoteFields.average_price,"均价",UI.BrushKeys.DataAveLine)
        };

        /// <summary>
        /// Entries 3 to 11 form three groups of name, latest and rise percentage with suffixes 0 to
        /// 2. ApplyOverLapData finds the first "name" entry at index 3 and builds overlay groups at
        /// 3, 6 and 9, each coloured with its own trend brush.
        /// </summary>
        public static List<FieldConfig> main_trend = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.latest,"最新",UI.BrushKeys.DataTrendLine),
            new FieldConfig(QuoteFields.average_price,"均价",UI.BrushKeys.DataAveLine),
            new FieldConfig("name0","",UI.BrushKeys.NewTrend1),
            new FieldConfig("latest0","",UI.BrushKeys.NewTrend1),
            new FieldConfig("rise_percentage0","",UI.BrushKeys.NewTrend1),
            new FieldConfig("name1","",UI.BrushKeys.NewTrend2),
            new FieldConfig("latest1","",UI.BrushKeys.NewTrend2),
            new FieldConfig("rise_percentage1","",UI.BrushKeys.NewTrend2),
            new FieldConfig("name2","",UI.BrushKeys.NewTrend3),
            new FieldConfig("latest2","",UI.BrushKeys.NewTrend3),
            new FieldConfig("rise_percentage2","",UI.BrushKeys.NewTrend3)
        };

        /// <summary>
        /// Differs from mulit_canlde only in showing latest instead of close. The empty colour keys
        /// keep the default foreground.
        /// </summary>
        public static List<FieldConfig> mulit_trend = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.zero,"",UI.BrushKeys.C2),
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.latest,"",""),
            new FieldConfig(QuoteFields.rise_percentage,"",""),
            new FieldConfig(QuoteFields.transaction_volume,"","")
        };

        public static List<FieldConfig> mulit_canlde = new List<FieldConfig>()
        {
            new FieldConfig(QuoteFields.zero,"",UI.BrushKeys.C2),
            new FieldConfig(QuoteFields.security_name,"",UI.BrushKeys.SecurityName),
            new FieldConfig(QuoteFields.close,"",""),
            new FieldConfig(QuoteFields.rise_percentage,"",""),
            new FieldConfig(QuoteFields.transaction_volume,"","")
        };

        /// <summary>
        /// Blank string entries only reserve label pairs: four here and one in main_candle. The
        /// positional fill rebuilds the row with more blanks when a reply is longer.
        /// </summary>
        public static List<FieldConfig> index = new List<FieldConfig>()
        {
            new FieldConfig(string.Empty,string.Empty,""),
            new FieldConfig(string.Empty,string.Empty,""),
            new FieldConfig(string.Empty,string.Empty,""),
            new FieldConfig(string.Empty,string.Empty,""),
        };
        public static List<FieldConfig> main_candle = new List<FieldConfig>()
        {
            new FieldConfig(string.Empty,string.Empty,""),
        };
    }
}
