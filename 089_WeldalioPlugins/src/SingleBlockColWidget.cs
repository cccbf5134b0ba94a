/*
 * A WPF control that stacks a block view above a table area and swaps that area between one
 * quotation table and a lazily created HotBlockMT plugin, depending on whether
 * SingleBlockColBussinessViewModel.IsHSBlockContain accepts the current block. When the
 * DataContext is set, the control subscribes to the view model's property changes, binds the
 * quotation table to the view model's TableViewModel and registers for block list and block lock
 * notifications from BlockStockManager. Showing the control starts the view model and hiding it
 * stops it. Compact mode, font size and background changes go to whichever tables TableViewModels
 * reports for the current child, so ReloadContentByBlock must run before those updates reach the
 * plugin's tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Table;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Widgets;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;


namespace Weldalio.Plugins
{
    public class SingleBlockColWidget : UserControl, IDisposable
    {
        /// <summary>
        /// Docked at the top of MainPanel by the constructor and never removed.
        /// </summary>
        public PrefabComponent.UI.SingleBlockCol _mainView = new PrefabComponent.UI.SingleBlockCol();

        public SingleBlockColBussinessViewModel MainViewModel => DataContext as SingleBlockColBussinessViewModel;

        public DockPanel MainPanel
        {
            get;
        }


        /// <summary>
        /// A single instance per widget: ReloadContentByBlock removes it and puts it back, and
        /// Dispose disposes it.
        /// </summary>
        private QuotationTableControl quotationTable = Weldalio.Widgets.WeldalioTableControlFactory.CreateQuotationTableControl();

        /// <summary>
        /// Handed to the plugin as its DockingLayout, but only if the plugin implements
        /// IDockingWidget.
        /// </summary>
        private Weldalio.LayoutManager.Layout.LayoutAnchorable LayoutAnchorable = new Weldalio.LayoutManager.Layout.LayoutAnchorable()
        {
            ContentId = "HotBlockMT",
            IsDefault = false,
        };

        private HotBlockMTPlugin _hotBlockMT;
        /// <summary>
        /// Creates the plugin on first read, sets its mode and group ID before caching it, and
        /// returns the cached instance on every later read. Any access, even the Contains checks,
        /// creates it.
        /// </summary>
        private HotBlockMTPlugin HotBlockMT
        {
            get
            {
                if (_hotBlockMT == null)
                {
                    var temp = PluginInfoFactory.CreatePlugin("HotBlockMT") as HotBlockMTPlugin;
                    temp.HotBlockMode = HotBlockModes.BKTL;
                    temp.MTOptions.GeneralSettings.StockSubTitleBarSettings.PluginGroupID = PluginGroupIDs.One;
                    _hotBlockMT = temp;
                    if (_hotBlockMT is LayoutManager.Interface.IDockingWidget widget)
                        widget.DockingLayout = LayoutAnchorable;
                }
                return _hotBlockMT;
            }
        }
  
        /// <summary>
        /// Reads MainViewModel, so the DataContext is expected to be a
        /// SingleBlockColBussinessViewModel whenever visibility changes.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                MainViewModel.Start();
            }
            else
            {
                MainViewModel.Stop();
            }
        }

        #region member method
        /// <summary>
        /// Depends on the current child of MainPanel. With the plugin docked it returns two table
        /// view models (block_list and stock_list). Otherwise it returns the single quotation
        /// table's view model. A new list is built on each read.
        /// </summary>
        public IEnumerable<QuotationTableViewModel> TableViewModels
        {
            get
            {
                List<QuotationTableViewModel> tablevms = new();
                if (MainPanel.Children.Contains(HotBlockMT))
                {
                    tablevms.Add(HotBlockMT.block_list.DataContext as QuotationTableViewModel);
                    tablevms.Add(HotBlockMT.stock_list.DataContext as QuotationTableViewModel);
                }
                else
                    tablevms.Add(quotationTable.DataContext as QuotationTableViewModel);

                return tablevms;
            }
        }

        /// <summary>
        /// Returns StockAssist for blocks that IsHSBlockContain accepts and Attention for all
        /// others. In both branches the Contains check stops a control from being docked twice.
        /// </summary>
        public GridBoardTypes ReloadContentByBlock(Block block)
        {
            var result = GridBoardTypes.Attention;
            if (SingleBlockColBussinessViewModel.IsHSBlockContain(block))
            {
                result = GridBoardTypes.StockAssist;
                try
                {
                    MainPanel.Children.Remove(quotationTable);
                    if (!MainPanel.Children.Contains(HotBlockMT))
                        MainPanel.AddChild(HotBlockMT, Dock.Bottom);
                    // Maps the block to a target tag, for example gn_index_bk gives
                    // "Product.Concept". Any accepted block that is not listed falls back to
                    // "Product.IndustryIndex".
                    var thirdtag = "Product.JalsavanIndex";
                    if (block.id == Blocks.jalsavan_hszs_bk.id)
                    {
                        thirdtag = "Product.JalsavanIndex";
                    }
                    else if (block.id == Blocks.hy_index_bk.id)
                    {
                        thirdtag = "Product.IndustryIndex";
                    }
                    else if (block.id == Blocks.gn_index_bk.id)
                    {
                        thirdtag = "Product.Concept";
                    }
                    else if (block.id == Blocks.dp_fx_bk.id)
                    {
                        thirdtag = "Product.WindDirection";
                    }
                    else if (block.id == Blocks.dy_index_bk.id)
                    {
                        thirdtag = "Product.Region";
                    }
                    else
                    {
                        thirdtag = "Product.IndustryIndex";
                    }
                    HotBlockMT.HotBlockBar.SetTargetWeldalioThirdTag(thirdtag);

                    // Runs after the plugin is docked, so TableViewModels returns the plugin's two
                    // tables and both get the view model's current compact and font settings.
                    foreach (var tableVM in TableViewModels)
                    {
                        tableVM.ConfigurationProperties.EnableHeaderMenu = false;
                        tableVM.StyleProperties.IsCompact = GridStyleType.Compact == MainViewModel.CurrentSelectModelType;
                        tableVM.StyleProperties.FontSize = (int)MainViewModel.CurrentSelectFontSizeType;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, and the method still returns
                    // StockAssist even if the swap stopped partway.
                    Logger.Error("ReloadContentByBlock error " + ex.Message, true);
                }

            }
            else
            {
                // The plugin leaves the panel but stays cached in _hotBlockMT, so switching back
                // reuses the same instance.
                MainPanel.Children.Remove(HotBlockMT);
                if (!MainPanel.Children.Contains(quotationTable))
                    MainPanel.AddChild(quotationTable, Dock.Bottom);
            }

            return result;
        }
        #endregion
        public SingleBlockColWidget()
        {
            MainPanel = new DockPanel();
            // Docking order matters in a DockPanel: the view is added first at the top, and the
            // table fills the area below it.
            MainPanel.AddChild(_mainView, Dock.Top);
            MainPanel.AddChild(quotationTable, Dock.Bottom);
            Content = MainPanel;

            IsVisibleChanged += OnVisibleChanged;
            // The handler only acts on values that implement INotifyPropertyChanged. The old view
            // model is detached before the new one is attached, so one widget never holds handlers
            // on two view models at once.
            DataContextChanged += (s, e)=>
            {
                if (e.OldValue is System.ComponentModel.INotifyPropertyChanged oldobj)
                {
                    oldobj.PropertyChanged -= OnPropertyChanged;
                    Weldalio.Sdk.BlockStockManager.current.UnregistorBlockList(BlockListChangedNotify);
                    Weldalio.Sdk.BlockStockManager.current.UnregistorBlockLockChange(BlockLockChange);
                }

                if (e.NewValue is System.ComponentModel.INotifyPropertyChanged newobj)
                {
                    newobj.PropertyChanged += OnPropertyChanged;
                    // The old binding is cleared first, then the table's DataContext is bound to
                    // the TableViewModel property of the new view model, so it follows later
                    // changes to that property.
                    System.Windows.Data.BindingOperations.ClearBinding(quotationTable, DataContextProperty);
                    quotationTable.SetBinding(DataContextProperty, new System.Windows.Data.Binding("TableViewModel")
                    {
                        Source = e.NewValue,
                    });
                    Weldalio.Sdk.BlockStockManager.current.RegistorBlockList(BlockListChangedNotify);
                    Weldalio.Sdk.BlockStockManager.current.RegistorBlockLockChange(BlockLockChange);
                }
            };
        }


        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not checked. Both paths unregister the manager callbacks and
        /// dispose the quotation table.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            BlockStockManager.current.UnregistorBlockList(BlockListChangedNotify);
            BlockStockManager.current.UnregistorBlockLockChange(BlockLockChange);
            quotationTable.Dispose();
        }
        #endregion

        /// <summary>
        /// Ignores changes to other blocks and acts only when there is a current block. An unlocked
        /// block is shown as checked. On unlock the SetSecurities auto-refresh is removed and then
        /// added again. On lock it is only removed, so the view model stops refreshing the list for
        /// that block.
        /// </summary>
        public void BlockLockChange(int blockId, bool isLock)
        {
            var curBlock = MainViewModel?.Block;
            if (curBlock == null || blockId != curBlock.id) return;
            MainViewModel.SingleBlockColModel.IsChecked = !isLock;
            if (!isLock)
            {
                BlockSameVM.CurIntance.RemoveBlockAutoRefresh(blockId, MainViewModel.SetSecurities);
                BlockSameVM.CurIntance.AddBlockAutoRefresh(blockId, MainViewModel.SetSecurities);
            }
            else
            {
                BlockSameVM.CurIntance.RemoveBlockAutoRefresh(blockId, MainViewModel.SetSecurities);
            }
        }

        /// <summary>
        /// Acts only on BlockListChangedReplyData for the block currently shown.
        /// </summary>
        public void BlockListChangedNotify(Weldalio.Sdk.ReplyData data)
        {
            if (data is not BlockListChangedReplyData blockChangedData) return;
            var curBlock = MainViewModel?.Block;
            if (curBlock == null || blockChangedData.id != curBlock.id)
                return;

            // After a stock or name edit, the block is looked up again in the strategy list or the
            // normal list, depending on its kind, and reset with the fresh id and name. If no
            // entry is found, nothing changes.
            if (blockChangedData.Action == BlockListChangedAction.BA_BlockStockModified || blockChangedData.Action == BlockListChangedAction.BA_BlockNameModified)
            {
                if (curBlock.IsStrategyBlock())
                {
                    var blockItem = BlockStockManager.current.GetStragyBlockList()?.FirstOrDefault(it => it.id == curBlock.id);
                    if (blockItem != null)
                    {
                        MainViewModel.SetBlock(new Block(blockItem.id, blockItem.name));
                        return;
                    }
                }
                else
                {
                    var blockItem = BlockStockManager.current.GetBlockList()?.FirstOrDefault(it => it.id == curBlock.id);
                    if (blockItem != null)
                    {
                        MainViewModel.SetBlock(new Block(blockItem.id, blockItem.name));
                        return;
                    }
                }
            }
            else if (blockChangedData.Action == BlockListChangedAction.BA_BlockDeleted)
            {
                // A deleted block is replaced with Blocks.bad.
                MainViewModel.SetBlock(Blocks.bad);
                return;
            }
            else
            {
                // Other actions only log the id and the action.
                Logger.Info($"BlockListChangedNotify {blockChangedData.id}{blockChangedData.Action}", true);
            }
        }

        /// <summary>
        /// Each handled change rewrites the style on every table that TableViewModels currently
        /// returns and restarts its data feed so the new style takes effect. Other property names
        /// are ignored.
        /// </summary>
        public void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SingleBlockColBussinessViewModel.CurrentSelectModelType))
            {
                foreach (var table in TableViewModels)
                {
                     table.StyleProperties.IsCompact = GridStyleType.Compact == MainViewModel.CurrentSelectModelType;
                    table.RestartDataFeed();
                }
            }else if (e.PropertyName == nameof(SingleBlockColBussinessViewModel.CurrentSelectFontSizeType))
            {
                foreach (var table in TableViewModels)
                {
                    table.StyleProperties.FontSize = (int)MainViewModel.CurrentSelectFontSizeType;
                    table.RestartDataFeed();
                }
            }
            else if (e.PropertyName == nameof(SingleBlockColBussinessViewModel.BackgroundBrushKey))
            {
                foreach (var table in TableViewModels)
                {
                    // One background key produces two brushes, one for the grid body and one for
                    // its header.
                    table.StyleProperties.BackgroundBrushKey = SingleBlockColBussinessViewModel.GetBlockSameBrush(ColorRegionType.GridBack, MainViewModel.BackgroundBrushKey);
                    table.StyleProperties.HeaderBackgroundBrushKey = SingleBlockColBussinessViewModel.GetBlockSameBrush(ColorRegionType.GridHeader, MainViewModel.BackgroundBrushKey);
                    table.RestartDataFeed();
                }
            }
        }
    }
}
