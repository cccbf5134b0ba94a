/*
 * Hosts a securities grid for the selected block, plus a second grid that prompts the user to add
 * securities. The `BlockStockId` setter, the popup-close handler, the block-change handler `jm`
 * and the self-stock handler `jn` all recompute the same rule. The prompt shows when a
 * non-favourite block is empty, or when my_favourite holds exactly the three preset securities.
 * The prompt's tip text comes from a `StringDate` instance bound to a TextBlock, so setting
 * `Sdate.Tipname` updates the UI. `IsInBlock`, `AddSecurityToBlock` and `DelBlock` route each call
 * by block kind, either to `BlockStockManager` or to the self-stock provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using Weldalio.UI.Controls;



namespace Product.Voyager
{
    internal class FavoriteBlockStockGridCtrl : UserControl, IBlockStockChangeSetable
    {
        private DockPanel dockpanel;
        private TextBlock addsecuritytip;
        private Label between_in;
        /// <summary>
        /// Main grid; it receives the current block through `IBlockSettable` and restarts its data
        /// feed after a change to that block.
        /// </summary>
        private Widget BlockStockGrid;
        /// <summary>
        /// Prompt panel whose visibility carries the empty-or-preset rule; every handler here only
        /// toggles this panel and `dockpanel`.
        /// </summary>
        private Grid  BlockStockSecondGrid;
        private  WeldalioWindow BlockStockPopup;
        private WeldalioWindow BlockStockPopupSecond;
        private board_type _boardtyoe;
        private Widget BlockStockAddWidget;
        private Widget BlockStockImportWidget;
        private Block _BlockStockId;
        /// <summary>
        /// Binding source for `addsecuritytip`; must exist before `setBind` runs, since the binding
        /// holds this instance.
        /// </summary>
        private  StringDate Sdate=new StringDate();
        Binding bind = new Binding();
       /// <summary>
       /// Detaches itself first so each subscription fires once per window. Then it re-evaluates
       /// the prompt: an empty custom block shows it, and my_favourite with exactly the preset
       /// three shows it. Any other non-favourite block hides it, while my_favourite in any other
       /// state keeps its current visibility.
       /// </summary>
       public  void handle_window_close(object sender, EventArgs e)
        {
            WeldalioWindow window = sender as WeldalioWindow;
            if (window != null)
            {
                window.Closed -= handle_window_close;
                List<Security>  securities  =BlockStockManager.current.GetBlockSecurities(BlockStockId.id);
                if (securities.Count <= 0&& !(BlockStockId.Equals(Blocks.my_favourite)))
                {
                    if (BlockStockSecondGrid.Visibility == Visibility.Visible) {return; }
                    BlockStockSecondGrid.Visibility = Visibility.Visible;
                    return;
                }
                if (IsThreeSucurity())
                {
                    if (BlockStockId.Equals(Blocks.my_favourite))
                    {
                        BlockStockSecondGrid.Visibility = Visibility.Visible;
                        return;
                    }
                }
                if (securities.Count>=0)
                {
                    if (!BlockStockId.Equals(Blocks.my_favourite))
                    {
                        BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// 判断之前有没有添加过三个指数,返回true表示是在刚点击进来就添加指数,返回值为false的时候表示不用添加指数
        /// </summary>
        /// <returns></returns>
        public bool IsThreeSucurity()
        {
            List<Security> securities = DataService.Current.Provider.selfstock.query();
            // All three preset securities must be present and the count must be exactly 3. For
            // example, those three plus one more gives a count of 4, so the result is false.
            // Matching uses `Security` equality on market and code.
            if (securities.Contains(new Security(Markets.ShenzhenStockA, (Code)"300033")) &&
                securities.Contains(new Security(Markets.ShanghaiIndex, (Code)"1A0001")) &&
                securities.Contains(new Security(Markets.ShenzhenIndex, (Code)"399006")) &&
                securities.Count == 3) return true;
            return false;
        }
        public board_type boardtyoe
        {
            get { return _boardtyoe; }
           
        }
        /// <summary>
        /// Block-stock ids ask `BlockStockManager`; my_favourite asks the self-stock provider;
        /// every other block, such as my_recent, yields false.
        /// </summary>
        public bool IsInBlock(Block blockid, Security security)
        {

            if (blockid.isBlockStockId)
            {
                return BlockStockManager.current.IsInBlock(blockid, security);
            }
            else if (blockid.Equals(Blocks.my_favourite) && DataService.Current.Provider.selfstock.contains(security))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Returns true whatever happens; blocks that are neither block-stock ids nor my_favourite
        /// are silently ignored.
        /// </summary>
        public bool AddSecurityToBlock(Block blockid, List<Security> codes)
        {
            if (blockid.isBlockStockId)
            {
                BlockStockManager.current.AddSecurityToBlock(blockid, codes);
            }
            else if (blockid.Equals(Blocks.my_favourite))
            {
                DataService.Current.Provider.selfstock.go_to_end(codes);
            }
            return true;
        }


        /// <summary>
        /// Removes the given securities from the block rather than deleting the block; like
        /// `AddSecurityToBlock`, it always returns true.
        /// </summary>
        public bool DelBlock(Block blockid, List<Security> codes)
        {

            if (blockid.isBlockStockId)
            {
                BlockStockManager.current.DelBlock(blockid, codes);
            }
            else if (blockid.Equals(Blocks.my_favourite))
            {
               DataService.Current.Provider.selfstock.removes(codes);
            }
            return true;
        }
        /// <summary>
        /// 设置属性
        /// </summary>
        public Block BlockStockId
        {
            get { return _BlockStockId; }
            // Order matters: the value is stored and pushed to the grid before any visibility
            // check. my_recent returns early, so the manager is never queried for it. A null list
            // leaves visibility untouched. An empty custom block shows the prompt with the
            // block-stock tip and hides `dockpanel`. my_favourite shows the prompt with
            // `dockpanel` and the self-stock tip only when `IsThreeSucurity` holds.
            set
            {
                _BlockStockId = value;
                (BlockStockGrid as IBlockSettable).block = value;
                if (value.Equals(Blocks.my_recent))
                {
                    BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                    return;
                }
                List<Security> securities = BlockStockManager.current.GetBlockSecurities(BlockStockId.id);
                if (securities == null) return;
                if (securities.Count <= 0 && !(value.Equals(Blocks.my_favourite)))
                {

                    BlockStockSecondGrid.Visibility = Visibility.Visible;
                    Sdate.Tipname = "添加板块股";
                    dockpanel.Visibility = Visibility.Collapsed;
                }
                else if (BlockStockId.Equals(Blocks.my_favourite))
                {
                    if (IsThreeSucurity())
                    {
                        BlockStockSecondGrid.Visibility = Visibility.Visible;
                        dockpanel.Visibility = Visibility.Visible;
                        Sdate.Tipname = "添加自选股";
                    }
                    else BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                }
                else BlockStockSecondGrid.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 数据类型定义 txtAdd绑定
        /// </summary>
        private void setBind()
        {
            // Because `StringDate` raises PropertyChanged, later assignments to `Sdate.Tipname`
            // refresh the TextBlock without touching the control.
            bind.Source = Sdate;
            bind.Path = new PropertyPath("Tipname");
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.Default;
            BindingOperations.SetBinding(addsecuritytip, TextBlock.TextProperty, bind);
        }
        /// <summary>
        /// 自选股从文件到股票池的窗体显示以及属性设置
        /// </summary>
        private void jj(object sender1, RoutedEventArgs e1)
        {
            // Turns `BlockStockPopupSecond` into a fixed-size dialog: caption shown, maximize and
            // minimize hidden, resizing disabled, titled for importing favourites.
            BlockStockPopupSecond.CaptionBar.Visibility = Visibility.Visible;
            BlockStockPopupSecond.MaximizeButton.Visibility = Visibility.Collapsed;
            BlockStockPopupSecond.MinimizeButton.Visibility = Visibility.Collapsed;
            BlockStockPopupSecond.ResizeMode = ResizeMode.NoResize;
            BlockStockPopupSecond.SetTitleContent("导入自选股");
        }
        /// <summary>
        /// 自选股添加股票打开添加窗体以及属性设置 显示出来documentwindow
        /// </summary>
        private void jl(object sender2, RoutedEventArgs e2)
        {
            // Only hides the caption bar of `BlockStockPopup`; its other window settings are left
            // as they are.
            BlockStockPopup.CaptionBar.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Handles block-membership change replies. Replies for other blocks and for my_recent are
        /// ignored. For my_favourite with 3 entries, the prompt shows only if they are the preset
        /// three; later branches then leave that choice alone. An empty custom block shows the
        /// prompt and hides `dockpanel`. Other cases collapse it.
        /// </summary>
        private void jm(ReplyData e)
        {
            BlockSecuritiesChangedReplyData sender = e as BlockSecuritiesChangedReplyData;
            if (BlockStockId.id == sender.blockid)
            {
                if (BlockStockId.Equals(Blocks.my_recent)) return;
                List<Security> securities = BlockStockManager.current.GetBlockSecurities(BlockStockId.id);
                if (BlockStockId.Equals(Blocks.my_favourite) && securities.Count == 3)
                {
                    if (IsThreeSucurity())
                    {
                        BlockStockSecondGrid.Visibility = Visibility.Visible;
                    }
                    else BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                }
                if (securities.Count <= 0 && !(BlockStockId.Equals(Blocks.my_favourite)))
                {

                    BlockStockSecondGrid.Visibility = (Visibility.Visible);
                    dockpanel.Visibility = Visibility.Collapsed;
                }
                else if (BlockStockId.Equals(Blocks.my_favourite) && securities.Count != 3)
                {
                    BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                }
                else if (!BlockStockId.Equals(Blocks.my_favourite)) BlockStockSecondGrid.Visibility = Visibility.Collapsed;
                // Restarts the feed only while the grid is visible, so a hidden grid does not
                // reload on every change.
                if (BlockStockGrid.IsVisible) BlockStockGrid.RestartDataFeed();
            }
        }
        /// <summary>
        /// Reacts to self-stock changes only while my_favourite is selected. Any count other than 3
        /// hides the prompt. Three entries that are not the preset set leave visibility unchanged.
        /// </summary>
        private void jn(SelfStock s,SelfStockSecuritiesDataPack e)
        {

            if (!BlockStockId.Equals(Blocks.my_favourite)) return;
            if (DataService.Current.Provider.selfstock.query().Count != 3)
            {
                BlockStockSecondGrid.Visibility = (Visibility.Collapsed);
                return;
            }
            if (IsThreeSucurity())
            {
                BlockStockSecondGrid.Visibility = Visibility.Visible;
                if (dockpanel.Visibility != Visibility.Visible)
                {
                    dockpanel.Visibility = (Visibility.Visible);
                }
                Sdate.Tipname = "添加自选股";
            }
        }
    }

    /// <summary>
    /// Property holder used as a WPF binding source; its only observable property is `Tipname`.
    /// </summary>
    class StringDate : INotifyPropertyChanged
    {

        private string tipName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Tipname
        {
            get { return tipName; }

            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one.
            set
            {
                tipName = value;
                NotifyPropertyChanged("Tipname");
            }
        }
        private void NotifyPropertyChanged(string proname)
        {
            // The check skips raising when nothing has subscribed, such as before `setBind`
            // attaches the binding.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(proname));
            }

        }
    }
}
