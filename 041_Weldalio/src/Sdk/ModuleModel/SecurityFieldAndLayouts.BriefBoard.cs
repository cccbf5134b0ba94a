using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// BriefBoard 展示信息集合
    /// </summary>
    public class security_field_and_layouts
    {
        /// <summary>
        /// 是否需要自动推送数据
        /// </summary>
        public bool is_need_push = true;
        /// <summary>
        /// No initializer, so this stays null until a caller assigns it.
        /// </summary>
        public ICollection<Field> fields;

        public fields_label_layout label_layout = new fields_label_layout();
        public bool is_show_price_background_change = false;

        /// <summary>
        /// Brief 来源（个股概要 or F10 or nothing）
        /// </summary>
        public brief_board_mode_type isWhereFrom;
    }

    /// <summary>
    /// Grid shape for the brief board. Counts are unsigned, and label_configs starts empty rather
    /// than null.
    /// </summary>
    public class fields_label_layout
    {
        public uint column_count;
        public uint row_count;

        /// <summary>
        /// 行列中配置字段信息
        /// </summary>
        public List<LabelConfig> label_configs = new List<LabelConfig>();
    }

}
