/*
 * Shows a grid of block tables for one layout and keeps its settings as JSON files. SetPageConfig
 * derives a folder name from the LayoutConfig and loads the layout model, from the user file or
 * else a generated one. It then loads the cell configs, from the user file or else the system
 * file, and builds one SingleBlockColWidget for each container cell. Cells with no saved config
 * take a block from the old ini position map or from GetDefaultBlock. Layout edits and cell style
 * edits are written back under the user directory. Style and font changes are pushed to every live
 * widget, and focus-security changes are passed out through OnSecurityChanged.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UGC.Service;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Weldalio.Widgets;
using PrefabComponent.Model;
using PrefabComponent.UI;
using PrefabComponent.ViewModel;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using ini_file = Weldalio.Sdk.ini_file;
using Control = System.Windows.Controls.Control;
using Point = System.Windows.Point;

namespace Weldalio.Plugins
{
    public class BlockSameColPage : UserControl
    {
        #region field

        /// <summary>
        /// Set by SetPageConfig. The two path properties below read it on each access, so they
        /// always point at the current layout's folder.
        /// </summary>
        private string _layoutConfigName { get; set; }

        /// <summary>
        /// Example: for the layout name "2X3", the user layout file is
        /// UserDirectory\PositionBlock\2X3\layout_config.json.
        /// </summary>
        private static readonly string _userBlockSameBasePath = WeldalioContextHelper.UserInfo.UserDirectory + "\\PositionBlock\\";
        private static readonly string _systemBlockSameBasePath = $"{WeldalioContextHelper.AppInfo.AppDirectory}modules\\PositionBlock\\";
        private string _currentSystemConfig => $"{_systemBlockSameBasePath}{_layoutConfigName}";
        private string _currentUserConfig => $"{_userBlockSameBasePath}{_layoutConfigName}";
        /// <summary>
        /// Starts with a backslash because it is appended directly to the folder path that has no
        /// trailing separator.
        /// </summary>
        private static readonly string LayoutPath = "\\layout_config.json";
        private static readonly string CellsConfigPath = "\\cells_style_config.json";

        /// <summary>
        /// Only these layout names get old ini blocks or built-in default blocks for unsaved cells;
        /// every other name gets the bad block. The names match the cases in GetDefaultBlock.
        /// </summary>
        private static HashSet<string> DefaultLayoutSet = new()
        {
            "1X2", "TwoLeftOneRight", "2X2", "TwoUpThreeDown", "2X3"
        };
        /// <summary>
        /// Stored so that widgets built later by CreateSameColCellWidget start with the current
        /// style and font size.
        /// </summary>
        private GridStyleType _styleType;
        private FontSizeModelType _fontSizeModelType;

        private VariableSizeContainer _variableSizeContainer = new VariableSizeContainer();
        private VariableSizeContainerViewModel _variableSizeContainerViewModel = new VariableSizeContainerViewModel();
        /// <summary>
        /// Rebuilt on each SetPageConfig, with one entry per cell in cell order. The whole list is
        /// saved whenever any one cell's style changes.
        /// </summary>
        private List<CellConfig> _cellsConfig = new List<CellConfig>();
        private List<SingleBlockColWidget> _contents = new List<SingleBlockColWidget>();

        #endregion

        #region ctor

        public BlockSameColPage(GridStyleType type, FontSizeModelType fontSize)
        {
            this._styleType = type;
            this._fontSizeModelType = fontSize;
            _variableSizeContainer.DataContext = _variableSizeContainerViewModel;
            var border = new Border()
            {
                Child = _variableSizeContainer,
                BorderThickness = new Thickness(0, 1, 0, 0)
            };
            border.SetBorderBrushKey(BrushKeys.L2);
            Content = border;
        }
        #endregion

        #region publis func

        /// <summary>
        /// Example: a Uniform config with Row 2 and Col 3 gives "2X3"; any other model type gives
        /// its enum name, such as "TwoUpThreeDown".
        /// </summary>
        public void SetPageConfig(LayoutConfig layoutConfig)
        {
            if (layoutConfig.LayoutModelType == (int)LayoutModelType.Uniform)
            {
                _layoutConfigName = $"{layoutConfig.Row}X{layoutConfig.Col}";
            }
            else
            {
                _layoutConfigName = $"{((LayoutModelType)layoutConfig.LayoutModelType)}";
            }

            // The handler is detached while the loaded layout is applied. Any LayoutChanged raised
            // meanwhile therefore can't save it back into the user file, and the -=/+= pair keeps
            // exactly one subscription across repeated calls.
            _variableSizeContainerViewModel.LayoutChanged -= OnLayoutChanged;
            _variableSizeContainerViewModel.SetSize(50, 50);
            _variableSizeContainerViewModel.SetConfig(GetConfig(layoutConfig, LayoutPath));
            _variableSizeContainerViewModel.LayoutChanged += OnLayoutChanged;

            // Must come after _layoutConfigName is set, because the path properties depend on it.
            var configs = this.GetConfig<List<CellConfig>>(CellsConfigPath);
            _contents?.Clear();
            // The widget count comes from the container's cells, not from the saved list. Saved
            // entries beyond that count are ignored, and missing ones are generated.
            _contents = this.CreateSameColCellWidget(configs, _variableSizeContainer.GetCellCount());
            _variableSizeContainer.ResetContent(_contents);
        }

        /// <summary>
        /// Picks the default block for cell curId of a layout. Example: "2X3" with one self-made
        /// block gives my_favourite, HoldStock, jalsavan_hszs_bk, sh_sz_bj and that block, so cell
        /// 5 falls through to Blocks.bad.
        /// </summary>
        private static Block GetDefaultBlock(string layoutType, int curId)
        {
            var blocks = new List<Block>();
            switch (layoutType)
            {
                case "1X2":
                    blocks = new List<Block>
                    {
                        Blocks.my_favourite,
                        Blocks.HoldStock,
                    };
                    break;
                case "TwoLeftOneRight":
                    blocks = new List<Block>
                    {
                        Blocks.my_favourite,
                        Blocks.HoldStock,
                        Blocks.jalsavan_hszs_bk,
                    };
                    break;
                case "2X2":
                    blocks = new List<Block>
                    {
                        Blocks.my_favourite,
                        Blocks.jalsavan_hszs_bk,
                        Blocks.HoldStock,
                        Blocks.sh_sz_bj,
                    };
                    break;
                case "TwoUpThreeDown":
                    blocks = new List<Block>
                    {
                        Blocks.my_favourite,
                        Blocks.HoldStock,
                        Blocks.jalsavan_hszs_bk,
                        Blocks.sh_sz_bj,
                    };
                    // In "TwoUpThreeDown", the first self-made block, if there is one, becomes the
                    // fifth entry.
                    var selfBlocks = WeldalioContextHelper.WeldalioContext.UserBusiness.SelfBlockManager.GetBlocks();
                    if (selfBlocks.Any())
                    {
                        blocks.Add(selfBlocks.ElementAt(0).Block);
                    }
                    break;
                case "2X3":
                    blocks = new List<Block>
                    {
                        Blocks.my_favourite,
                        Blocks.HoldStock,
                        Blocks.jalsavan_hszs_bk,
                        Blocks.sh_sz_bj,
                    };
                    var customBlocks = WeldalioContextHelper.WeldalioContext.UserBusiness.SelfBlockManager.GetBlocks();
                    if (customBlocks.Any())
                    {
                        // Adds at most two self-made blocks, or fewer if the user has fewer.
                        for (int i = 0; i < 2 && i < customBlocks.Count; i++)
                        {
                            blocks.Add(customBlocks.ElementAt(i).Block);
                        }
                    }
                    break;
                default:
                    break;
            }
            // An unknown layout name leaves the list empty, so every cell gets Blocks.bad, as does
            // any cell past the end of the list.
            if (blocks.Count > curId)
            {
                return blocks[curId];
            }
            return Blocks.bad;
        }
        #endregion

        /// <summary>
        /// Builds num widgets, one for each cell. A saved config is used when one exists at the
        /// same list position; otherwise a new config is generated and flagged with
        /// NewConfigHasGenerated.
        /// </summary>
        private List<SingleBlockColWidget> CreateSameColCellWidget(List<CellConfig> widgetConfigs, int num)
        {
            _cellsConfig.Clear();
            var contents = new List<SingleBlockColWidget>();
            //旧的版块数据先拿出来
            var blockDic = GetOldBlockConfig();
            for (int i = 0; i < num; i++)
            {
                //若配置不存在就按旧的版块来
                var widgetConfig = new CellConfig() { Index = i, SchemeConfigKey = _layoutConfigName };
                // Saved configs are matched by list position, not by their Index value; a null
                // list counts as empty.
                if (widgetConfigs != null && widgetConfigs.Count > i)
                {
                    widgetConfig = widgetConfigs[i];
                }
                else if (DefaultLayoutSet.Contains(_layoutConfigName))
                {
                    //判断取历史控件对应的板块，不存则使用该层级的默认板块
                    if (blockDic.TryGetValue(i, out var block) && !Block.IsNullOrBad(block))
                    {
                        widgetConfig.BlockId = block.id;
                        widgetConfig.BlockName = block.name;
                        widgetConfig.NewConfigHasGenerated = true;
                    }
                    else
                    {
                        var oldBlock = GetDefaultBlock(_layoutConfigName, i);
                        widgetConfig.BlockId = oldBlock.id;
                        widgetConfig.BlockName = oldBlock.name;
                        widgetConfig.NewConfigHasGenerated = true;
                    }
                }
                else
                {
                    widgetConfig.BlockId = Blocks.bad.id;
                    widgetConfig.BlockName = Blocks.bad.name;
                    widgetConfig.NewConfigHasGenerated = true;
                }

                var blockSame = new SingleBlockColWidget();
                // ReloadContentFunc gives the view model a way to make this widget reload its
                // content for a block.
                var blockSameWidgetVm = new SingleBlockColBussinessViewModel()
                {
                    ReloadContentFunc = blockSame.ReloadContentByBlock
                };
                blockSameWidgetVm.Init(widgetConfig, this._styleType, this._fontSizeModelType);
                // The lambda reads OnSecurityChanged when the event fires, so a later rebinding by
                // the plugin also reaches widgets that already exist.
                blockSameWidgetVm.TableViewModel.FocusSecurityChanged += (sender, security) =>
                {
                    OnSecurityChanged?.Invoke(security);
                };
                blockSame.DataContext = blockSameWidgetVm;
                blockSameWidgetVm.CellStyleConfigChanged = OnCellStyleConfigChanged;
                // Every cell's config, whether saved or generated, is recorded, so
                // OnCellStyleConfigChanged can find it and save the full list.
                _cellsConfig.Add(widgetConfig);
                contents.Add(blockSame);
            }

            return contents;
        }

        /// <summary>
        /// 获取旧版本的板块配置
        /// </summary>
        /// <returns></returns>
        private static Dictionary<int, Block> GetOldBlockConfig()
        {
            // The map is keyed by cell position, which is how CreateSameColCellWidget looks it up.
            return ini_file.GetPositionBlock();
        }

        private void OnLayoutChanged(LayoutModel model)
        {
            // Any layout edit rewrites the whole layout model to the user file of the current
            // layout.
            this.SaveConfig(model, LayoutPath);
        }

        /// <summary>
        /// 单色box更改配色方案（单档）
        /// </summary>
        /// <param name="config"></param>
        private void OnCellStyleConfigChanged(CellConfig config)
        {
            // The entry is matched on both Index and SchemeConfigKey; if nothing matches, nothing
            // is replaced or saved.
            var match = _cellsConfig.FindIndex(x => x.Index == config.Index && x.SchemeConfigKey == config.SchemeConfigKey);
            if (match >= 0)
            {
                _cellsConfig[match] = config;
                this.SaveConfig(_cellsConfig, CellsConfigPath);
            }
        }
        /// <summary>
        /// Writes only under the user folder, never to the system folder, and creates the folder on
        /// first save.
        /// </summary>
        private void SaveConfig<T>(T model, string subDoc) where T : class, new()
        {
            var path = _currentUserConfig + subDoc;
            var dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            Weldalio.Util.JsonHelper.SaveJsonFile(model, path);
        }
        /// <summary>
        /// There is no system-file fallback for the layout; when the user file can't be read, a
        /// model is generated from the model type, rows and columns.
        /// </summary>
        private LayoutModel GetConfig(LayoutConfig layoutConfig, string fileName)
        {
            LayoutModel model;

            //先读用户文件
            model = Weldalio.Util.JsonHelper.ReadJsonFileData<LayoutModel>(_currentUserConfig + fileName, out var isSuccess, false);
            if (!isSuccess)
            {
                model = LayoutModelGenerator.GetLayoutModel((LayoutModelType)layoutConfig.LayoutModelType, layoutConfig.Row, layoutConfig.Col);
            }
            return model;
        }

        /// <summary>
        /// Tries the user file, then the system file. The system read's result is returned whether
        /// or not it succeeded.
        /// </summary>
        private T GetConfig<T>(string subDoc) where T : class, new()
        {
            T model;

            //先读用户文件
            model = Weldalio.Util.JsonHelper.ReadJsonFileData<T>(_currentUserConfig + subDoc, out var isSuccess, false);
            if (!isSuccess)
            {
                //否则读系统文件
                model = Weldalio.Util.JsonHelper.ReadJsonFileData<T>(_currentSystemConfig + subDoc, out var isSuccess2, false);
            }
            return model;
        }

        /// <summary>
        /// Stores the type for widgets built later and applies it to every widget now shown.
        /// </summary>
        internal void OnModelStyleChanged(GridStyleType type)
        {
            _styleType = type;
            foreach (var boardDataGrid in _contents)
            {
                boardDataGrid.MainViewModel.CurrentSelectModelType = type;
            }
        }

        internal void OnFontSizeChanged(FontSizeModelType type)
        {
            _fontSizeModelType = type;
            foreach (var boardDataGrid in _contents)
            {
                boardDataGrid.MainViewModel.CurrentSelectFontSizeType = type;
            }
        }

        /// <summary>
        /// Raised when any cell's table changes its focused security.
        /// </summary>
        public Action<Security> OnSecurityChanged;

    }
}
