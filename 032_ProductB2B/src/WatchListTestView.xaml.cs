/*
 * WPF code-behind for a watch list test screen. It binds three controls to shared objects, runs
 * the view model's upload test in a loop, and keeps the view model's SelectedBlocks in step with
 * list box and button events. The run button is disabled while the loop runs and restored
 * afterwards. Stop_Click only sets IsStop, so the loop ends after the current TestUploadWatchLists
 * call finishes. Every handler casts DataContext to WatchlistTestViewModel.
 */
using B2BProduct.B2BWatchListService;
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using B2BComm.Tests.IntergrationTests.WatchListTest;
using Block = Weldalio.Core.Block;
using UserInfoChangedEventArgs = Weldalio.Core.UserInfoChangedEventArgs;

namespace Product.B2B
{
    /// <summary>
    /// WatchListTestView.xaml 的交互逻辑
    /// </summary>
    public partial class WatchListTestView 
    {
        private const int SyncShortTime = 500;
        private const int SyncLongTime = 3000;

        public WatchListTestView()
        {
            InitializeComponent();
            // These bindings go after InitializeComponent because the named elements only exist
            // once the XAML has loaded.
            MaxStockTb.DataContext = WatchListBlockCenter.Instance;
            ServerTb.DataContext = PassportParser.Current;
            IsKeepNotSupportSecuritiesCB.DataContext = WatchListDataService.OnlineStockManager;
        }

        private async Task<bool> RunUploadWatchlist()
        {
            var viewModel = this.DataContext as WatchlistTestViewModel;
            // Resetting IsStop means a Stop press from an earlier run cannot end this run after
            // its first pass.
            viewModel.IsStop = false;
            this.RunBtn.Content = "运行中,稍后";
            this.RunBtn.IsEnabled = false;
            try
            {
                // The do-while always makes one pass. It repeats only while IsInfinitelyTest is
                // true and IsStop is false. For example, with IsInfinitelyTest false it runs once,
                // and with it true it runs until Stop is clicked.
                do
                {
                    await viewModel.TestUploadWatchLists();
                } while (viewModel.IsInfinitelyTest && !viewModel.IsStop);
            }
            finally
            {
                // This sits in finally so the button is re-enabled even when TestUploadWatchLists
                // throws. The exception still propagates to the caller.
                this.RunBtn.Content = "开始自动添加自选股";
                this.RunBtn.IsEnabled = true;
            }
            // Whenever the method returns normally, the result is true.
            return true;
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The handler is async void because event handlers must return void, so it awaits the
            // whole run on the UI thread.
            await RunUploadWatchlist();
        }

       
            /// <summary>
            /// 停止事件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void Stop_Click(object sender, RoutedEventArgs e)
            {
                (this.DataContext as WatchlistTestViewModel).IsStop = true;
            }

            /// <summary>
            /// 文本区域下拉
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void ScrollToEnd(object sender, TextChangedEventArgs e)
            {
                (sender as TextBox).ScrollToEnd();
            }

        /// <summary>
        /// 分区选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlockSelected(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null when the selection is cleared; a null item is not added
            // to SelectedBlocks.
            var selectedBlock = (Block)(sender as ListBox).SelectedItem;
            var selectedBlocks = (this.DataContext as WatchlistTestViewModel).SelectedBlocks;
            if (selectedBlock != null && !selectedBlocks.Contains(selectedBlock))
            {
                selectedBlocks.Add(selectedBlock);
            }
        }


            /// <summary>
            /// 分区取消选中事件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void BlockCanceled(object sender, SelectionChangedEventArgs e)
        {
            var selectedBlock = (Block)(sender as ListBox).SelectedItem;
            var selectedBlocks = (this.DataContext as WatchlistTestViewModel).SelectedBlocks;
            // Contains guards the removal, so an item missing from SelectedBlocks leaves the
            // collection unchanged.
            if (selectedBlocks.Contains(selectedBlock))
            {
                selectedBlocks.Remove(selectedBlock);
            }
        }

            /// <summary>
            /// 全选区域
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void AllBlockSelected(object sender, RoutedEventArgs e)
            {
                var model = this.DataContext as WatchlistTestViewModel;
                // Blocks already in SelectedBlocks are skipped. This keeps the same no-duplicate
                // rule that BlockSelected applies.
                foreach (var b in model.AllBlocks.Where(b => !model.SelectedBlocks.Contains(b)))
                {
                    model.SelectedBlocks.Add(b);
                }
            }

            /// <summary>
            /// 全部取消分区选中状态
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void AllBlockCanceled(object sender, RoutedEventArgs e)
            {
                (this.DataContext as WatchlistTestViewModel).SelectedBlocks.Clear();
            }


    }
    }
