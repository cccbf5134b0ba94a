/*
 * Bundles the fields to show with display options for one security view. Fields stays null until
 * assigned, and push data is requested by default. The label layout starts with zero rows and
 * columns and no labels.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 个股行情专用  
    /// </summary>
    public class SecurityFieldAndLayouts
    {
        public ICollection<Field> Fields;
        /// <summary>
        /// 五档行情专用
        /// </summary>
        public bool IsShowPriceBackgroundFlash { get; set; }
        /// <summary>
        /// 简要行情专用
        /// </summary>
        public BriefBoardType isWhereFrom { get; set; }
        /// <summary>
        /// True为需要请求推送数据，false为不需要
        /// </summary>
        public bool IsNeedPush { get; set; } = true;           

        public FieldsLabelLayout LabelLayout { get; set; } = new FieldsLabelLayout();
    }
}
