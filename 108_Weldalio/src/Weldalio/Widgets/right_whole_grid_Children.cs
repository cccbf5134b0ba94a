/*
 * Shows every system module as a card in a wrapping, scrolling grid, and swaps to a detail view
 * when a card is picked. The constructor builds both views at once: the list view in stack and the
 * detail host in stack2, with only one of them visible at a time. Cards come from
 * IndexFileTools.DirectoryWalk, and the Installed checkbox filters them against the ids in the
 * current user's UserIndexConfig.xml. Card picks, scrolling and filter toggles each report an
 * action through WeldalioBratenor.Current.SendActionRightNow. EventReleace detaches the handlers
 * this control attached to the cards and the detail view.
 */
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Charting.IndexManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 全部模块的显示，分成两部分，一部分为模块的显示集合，一部分为详细设置
    ///     集合部分：一个wrappanel容器，容器中添加card控件实例
    /// </summary>
    public class right_whole_grid_Children : UserControl
    {
        #region
        //大容器，包含两个容器
        DockPanel main_dock;
        //点击模块详细介绍后，后面的整个布局中除了上面Title之外的内容
        DockPanel stack;
        //点击模块详细介绍后，后面的整个布局中除了Title的内容
        DockPanel stack2;
        //详情设置控件
        IndexDetailWatchLayout DetailWatchLayout;
        // hevo逻辑层控件，千万不能异动
        WeldalioWindow parent;

        //筛选已我的模块
        CheckBox setUpIndex;

        /// <summary>
        /// Handed to the detail view when that view is first created.
        /// </summary>
        public event ReturnButtonClick returnButtonClick;

        /// <summary>
        /// Holds one card control per entry of cards, in the same order; EventReleace walks it to
        /// detach Card_Checked, and the filters change visibility through it.
        /// </summary>
        public List<CardBaseClass> CardList;

        /// <summary>
        /// Set from the constructor argument and handed to every card and to the detail view.
        /// </summary>
        public event SetUpHappended setUpHappended;

        /// <summary>
        /// Cards read from the system config; this list is also given to the detail view.
        /// </summary>
        List<IndexCard> cards;

        /// <summary>
        /// Scrolling host for wrap; it is created once and reused if CreateIndexMarketLayout runs
        /// again.
        /// </summary>
        ScrollViewer IndexMarketLayout;

        /// <summary>
        /// Recreated by each CreateIndexMarketLayout call; the filter handlers change its
        /// alignment.
        /// </summary>
        WrapPanel wrap;

        #endregion region

        #region
        /// <summary>
        /// Fields must be set before CreateDefaultLayout runs, because it wires setUpIndex and
        /// passes parent and setUpHappended to each card. It also reads the config files, so a
        /// missing or malformed system config makes the constructor throw.
        /// </summary>
        public right_whole_grid_Children(WeldalioWindow parent, SetUpHappended setUpHappended)
        {
            main_dock = new DockPanel();
            stack = new DockPanel();
            stack2 = new DockPanel();
            setUpIndex = new CheckBox() { Margin = new Thickness(8, 4, 8, 4) };
            this.parent = parent;
            this.setUpHappended = setUpHappended;
            CreateDefaultLayout();
        }
        #endregion


        #region
        /// <summary>
        /// 释放已被订阅过的事件
        /// </summary>
        public void EventReleace()
        {
            // The detail view exists only after the first card pick, hence the null check.
            if(DetailWatchLayout != null)
            {
                DetailWatchLayout.returnClick -= Btn_Click;
            }
            // CardList is filled during construction, so it is non-null here; detaching stops the
            // cards from calling back into this control.
            foreach (var item in CardList)
            {
                item.Chekced -= Card_Checked;
            }
        }
        /// <summary>
        /// The detail view is created once, on the first pick, and reused with only CurCard
        /// changed, so Btn_Click is subscribed to it only once.
        /// </summary>
        private void Card_Checked(IndexCard card)
        {
            // Empties stack2 first so the reused detail view is not added again while it is still
            // a child.
            stack2.Children.Clear();
            if (DetailWatchLayout == null)
            {
                DetailWatchLayout = new IndexDetailWatchLayout(cards, parent, setUpHappended, returnButtonClick);
                DetailWatchLayout.returnClick += Btn_Click;
            }
            DetailWatchLayout.CurCard = card;
            stack2.AddChild(DetailWatchLayout, Dock.Bottom);
            stack.Visibility = Visibility.Collapsed;
            stack2.Visibility = Visibility.Visible;
            // Sends "enter" together with the picked module's name.
            WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, 0, 0, 0, "indexstore", "all", card.index_name, "enter");
        }

        /// <summary>
        /// Builds the header row, with the All label on the left and the Installed checkbox on the
        /// right, and puts it above the bordered card grid in stack; it then places stack and the
        /// hidden stack2 in main_dock.
        /// </summary>
        private void CreateDefaultLayout()
        {
            // With LastChildFill false, the checkbox keeps its natural width on the right instead
            // of stretching across the header.
            DockPanel stack1 = new DockPanel()
            {
                LastChildFill = false,
            };
            stack.LastChildFill = true;
            TextBlock La = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 0, 4, 0)
            };
            La.set_ui_text("Common.All");
            Border symbol = new Border() { BorderThickness = new Thickness(0, 0, 1, 0), Margin = new Thickness(8, 4, 0, 4) ,VerticalAlignment = VerticalAlignment.Center};
            symbol.SetBorderBrushKey(BrushKeys.L2);
            symbol.Child = La;
            stack1.AddChild(symbol,Dock.Left);

            La.SetForegroundKey(BrushKeys.C2);
            La.SetFontSizeKey(FontKeys.Normal);
            La.MouseLeftButtonDown += La_MouseLeftButtonDown;

            // Checked and Unchecked both go to the same handler, which branches on IsChecked.
            setUpIndex.Checked += SetUpIndex_Checked;
            setUpIndex.Unchecked += SetUpIndex_Checked;
            setUpIndex.set_ui_text("IndexManager.Installed");
            stack1.AddChild(setUpIndex, Dock.Right);

            Border indexMarketBorder = new Border() { BorderThickness = new Thickness(0, 1, 0, 0) };
            indexMarketBorder.SetBorderBrushKey(BrushKeys.L2);
            stack.AddChild(stack1, Dock.Top);

            // Must run before the next line, which needs IndexMarketLayout to exist.
            CreateIndexMarketLayout();
            indexMarketBorder.Child = IndexMarketLayout;

            //添加控件架构
            stack.AddChild(indexMarketBorder, Dock.Top);
            main_dock.AddChild(stack, Dock.Top);
            // The detail host starts hidden, so the list is shown first.
            stack2.Visibility = Visibility.Collapsed;
            main_dock.AddChild(stack2, Dock.Top);
            this.Content = main_dock;
        }


        /// <summary>
        /// 加载模块市场初于上
        /// </summary>
        private void CreateIndexMarketLayout()
        {
            wrap = new WrapPanel()
            {
                Margin = new Thickness(4, 4, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            if (IndexMarketLayout == null)
            {
                IndexMarketLayout = new ScrollViewer();
            }
            //动态创建用户配置文件
            IndexFileTools.CreateNewUserXmlConfig(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"));

            // The system modules live under BaseDir\modules\System_Index, with their config file
            // inside that same folder; card order follows the IndexNode order in that file.
            cards = IndexFileTools.DirectoryWalk(Path.Combine("modules", "System_Index"), Path.Combine("modules", "System_Index", "System_index_config.xml"));
            CardList = new List<CardBaseClass>();
            foreach (var item in cards)
            {
                CardBaseClass card = new CardBaseClass(item, parent, setUpHappended);
                card.Chekced += Card_Checked;
                CardList.Add(card);
                wrap.Children.Add(card);
            }
            IndexMarketLayout.Content = wrap;

            // WPF raises ScrollChanged for extent and viewport changes as well as for user
            // scrolling, so "roll" can also be sent when the grid's size or content changes.
            IndexMarketLayout.ScrollChanged += (object sender, ScrollChangedEventArgs e) =>
            {
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, 0, 0, 0, "indexstore", "all", "roll");

            };
        }


        /// <summary>
        /// 点击详情宽带的返回函数
        /// </summary>
        private void Btn_Click()
        {
            // Returns to the list view and clears the detail view's children. When the Installed
            // filter is on, the user config is read again so card visibility matches the file as
            // it stands now; whereAmI is not touched here.
            stack.Visibility = Visibility.Visible;
            stack2.Visibility = Visibility.Collapsed;
            DetailWatchLayout.ClearChildren();
            /*判断是否已安装到左侧模块*/
            if (setUpIndex.IsChecked.HasValue)
            {
                if (setUpIndex.IsChecked.Value)
                {
                    //已经安装的模块id
                    List<string> IndexidCollection = IndexFileTools.DirectoryWalkUser(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"));
                    foreach (var item in CardList)
                    {
                        //判断当前规则在已安装规则中？
                        if (IndexidCollection.Contains(item.Cardinfo.IndexId))
                        {
                            item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            this.UpdateLayout();
        }

        /// <summary>
        /// 切换是否安装
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetUpIndex_Checked(object sender, RoutedEventArgs e)
        {
            // This handler runs only for Checked and Unchecked, so IsChecked is true or false
            // here.
            var val = (sender as CheckBox).IsChecked;
            if (val.Value)
            {
                List<string> IndexidCollection = IndexFileTools.DirectoryWalkUser(Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"));
                foreach (var item in CardList)
                {
                    if (IndexidCollection.Contains(item.Cardinfo.IndexId))
                    {
                        // Only shown cards get HasSetUpIndexPage; hidden ones keep whatever
                        // whereAmI they had.
                        item.whereAmI = WhereAmI.HasSetUpIndexPage;
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
                // Stretch makes the panel fill the width, so filtered cards line up from the left
                // edge instead of centring; the unchecked branch restores Center.
                wrap.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.UpdateLayout();
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, 0, 0, 0, "indexstore", "all", "tickon");
            }
            else
            {
                foreach (var item in CardList)
                {
                    // Every card returns to wholeIndexPage, and hidden cards are shown again,
                    // undoing the checked branch.
                    item.whereAmI = WhereAmI.wholeIndexPage;
                    if (item.IsVisible == false)
                    {
                        item.Visibility =  Visibility.Visible;
                    }
                }
                // Restores the centred layout that wrap was created with.
                wrap.VerticalAlignment = VerticalAlignment.Center;
                wrap.HorizontalAlignment = HorizontalAlignment.Center;
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, 0, 0, 0, "indexstore", "all", "tickoff");
            }
        }

        /// <summary>
        /// 点击all按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void La_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Repeats the reset from the unchecked branch of SetUpIndex_Checked directly, so all
            // cards show even when the box is already unchecked and no Unchecked event follows.
            foreach (CardBaseClass item in CardList)
            {
                item.whereAmI = WhereAmI.wholeIndexPage;
                if (item.IsVisible == false)
                {
                    item.Visibility = Visibility.Visible;
                }
            }

            // Setting this to false raises Unchecked when the box was not already unchecked, which
            // runs the unchecked branch of SetUpIndex_Checked and sends its own "tickoff".
            bool raisesUnchecked = setUpIndex.IsChecked != false;
            setUpIndex.IsChecked = false;

            if (!raisesUnchecked)
                WeldalioBratenor.Current.SendActionRightNow(25073, PageNames.QuotationPage, 0, 0, 0, "indexstore", "all", "tickoff");

        }
        #endregion
    }
}
