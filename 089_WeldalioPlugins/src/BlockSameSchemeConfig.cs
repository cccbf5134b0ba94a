/*
 * Settings classes for the block-same-column view. BlockSameColPage reads and writes the
 * CellConfig list in cells_style_config.json.
 */
using System.Collections.Generic;
using Weldalio.DataModel.Business;
using Weldalio.UGC.Service;
using PrefabComponent.Model;

namespace Weldalio.Plugins
{
    public class CellConfig
    {
        /// <summary>
        /// 所属配置的名称
        /// </summary>
        public string SchemeConfigKey { get; set; }
        /// <summary>
        /// 是否刚刚产生新配置
        /// </summary>
        public bool NewConfigHasGenerated { get; set; }
        /// <summary>
        /// Cell position; OnCellStyleConfigChanged matches it together with SchemeConfigKey.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 设置画刷的颜色。
        /// </summary>
        public string BrushKey { get; set; } = Weldalio.UI.BrushKeys.F1;
        /// <summary>
        /// Starts as the bad block; generated cell configs overwrite it with an old or default
        /// block.
        /// </summary>
        public int BlockId { get; set; } = Blocks.bad.id;
        public string BlockName { get; set; }
        public List<string> GridHeaderKey { get; set; } = new List<string>();
    }

    /// <summary>
    /// 配置对应的类,每个板块配置一类
    /// </summary>
    public class BlockSameSchemeConfig
    {
        public string SchemeConfigKey { get; set; }
        public LayoutModel LayoutModel { get; set; }

        public List<CellConfig> CellConfigs { get; set; }

        public SchemeDataDto HeaderScheme { get; set; }
    }
}
