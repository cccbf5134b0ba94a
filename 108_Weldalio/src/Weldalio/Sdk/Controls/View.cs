/*
 * Base WPF control bound to one ViewModel. BindViewModel subscribes to RefreshRequested at once,
 * but to PropertyChanged only while the control is loaded, and the Loaded and Unloaded handlers
 * add and remove that handler. Both events lead by default to ScheduleRefresh, which merges bursts
 * into a single Refresh queued on the application dispatcher at Background priority. BindViewModel
 * must run before the control loads, because the Loaded handler calls GetViewModel, which throws
 * when no model is bound.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 表示控件的基类。
    /// </summary>
    /// <typeparam name="T">控件要绑定的ViewModel类型</typeparam>
    public class View<T> : UserControl where T: ViewModel
    {
        public View()
        {
            Loaded += View_Loaded;
            Unloaded += View_Unloaded;
        }

        private void View_Unloaded(object sender, RoutedEventArgs e)
        {
            GetViewModel().PropertyChanged -= OnPropertyChanged;
        }

        private T _viewModel;
        private bool _refreshScheduled = false;

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            GetViewModel().PropertyChanged += OnPropertyChanged;
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ScheduleRefresh();
        }

        /// <summary>
        /// 获取<see cref="View{T}"/>绑定的<see cref="ViewModel"/>
        /// </summary>
        /// <returns>获取<see cref="View{T}"/>绑定的<see cref="ViewModel"/></returns>
        /// <exception cref="Exception">未设置<see cref="View{T}"/>的ViewModel</exception>
        protected T GetViewModel()
        {
            if (_viewModel == null)
            {
                throw new Exception("未设置ViewModel");
            }
            return _viewModel;
        }

        /// <summary>
        /// 将数据与控件绑定。
        /// </summary>
        public void BindViewModel(T viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.RefreshRequested -= _viewModel_RefreshRequested;
                // The IsLoaded checks mirror the Loaded and Unloaded handlers, so PropertyChanged
                // is attached only while the control is loaded and removed when the model is
                // replaced.
                if (IsLoaded) _viewModel.PropertyChanged -= OnPropertyChanged;
            }
            _viewModel = viewModel;
            if (_viewModel != null)
            {
                _viewModel.RefreshRequested += _viewModel_RefreshRequested;
                if (IsLoaded) _viewModel.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// 当ViewModel请求刷新时触发
        /// </summary>
        private void _viewModel_RefreshRequested(object sender, EventArgs e)
        {
            ScheduleRefresh();
        }

        /// <summary>
        /// 将刷新安排到UI线程上运行
        /// </summary>
        protected void ScheduleRefresh()
        {
            // The flag stays set until the queued action runs, so many requests before then
            // produce one Refresh. It is cleared before Refresh, so a request raised during
            // Refresh queues another one.
            if (_refreshScheduled) return;
            _refreshScheduled = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshScheduled = false;
                Refresh();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// 刷新当前控件的显示
        /// </summary>
        protected virtual void Refresh()
        {

        }
    }
}
