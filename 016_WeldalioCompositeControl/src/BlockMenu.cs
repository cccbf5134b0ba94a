/*
 * Collects the blocks of one kind (region, industry or idea, chosen by `type`) into a name-keyed
 * dictionary, then builds a map of first-letter initials for those names. Some computed initials
 * are overridden from a fixed table before use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

using Weldalio.Core;
using Weldalio.Sdk;

using Weldalio.UI;


using Newtonsoft.Json;
using System.IO.Compression;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;

namespace Weldalio.CompositeControl
{
    public partial class BlockMenu : UserControl
    {
        private BlockMenuType type;
        private Widget StarsSkyWidget;


        /// <summary>
        /// Fills dic_region_stocks_gird from the Blocks list that matches `type`; any other type
        /// leaves `blocks` empty and adds nothing.
        /// </summary>
        private void init_region_stocks_grid()
        {
            List<Block> blocks = new List<Block>();

            if (type == BlockMenuType.Region)
            {
                blocks = Blocks.region_stocks_list;           //更新地域板块的内容
            }
            else if (type == BlockMenuType.Industry)
            {
                blocks = Blocks.Industry_stocks_list;            //更新行业板块的内容
            }
            else if (type == BlockMenuType.Idea)
            {
                blocks = Blocks.Idea_stocks_list;            //更新概念板块的内容
            }
            foreach (var p in blocks)
            {
                // Keyed by block name, so a later block with the same name replaces an earlier
                // one.
                dic_region_stocks_gird[p.name] = p;
            }
            dic_region_stocks_pinyin = dic_region_stocks_gird.GetFristPinyinList();

            // Each key whose first character appears in RightPinYin gets that table's letter as
            // its whole value; for example a key starting with "3" ends up mapped to "S". ToList
            // takes a snapshot of the keys, so the dictionary can be written inside the loop.
            foreach (var item in dic_region_stocks_pinyin.Keys.Where(q => RightPinYin.ContainsKey(q.Substring(0, 1))).ToList())
            {
                dic_region_stocks_pinyin[item] = RightPinYin[item.Substring(0, 1)];
            }
        }

        private Dictionary<string, Block> dic_region_stocks_gird = new Dictionary<string, Block>();
        private Dictionary<string, string> dic_region_stocks_pinyin = new Dictionary<string, string>();


        private int PopHeight = 425;


        /// <summary>
        /// Fixed first-character-to-initial overrides applied by init_region_stocks_grid.
        /// </summary>
        private Dictionary<string, string> RightPinYin = new Dictionary<string, string>()
        {
            {"3","S"},{"4","S"},
            {"广","G"},
            {"期","Q"},
            {"万","W"},
            {"无","W"},
            {"页","Y"},
            {"石","S"},
            {"种","Z"},
            {"家","J"},
            {"其","Q"},
        };
    }
}
