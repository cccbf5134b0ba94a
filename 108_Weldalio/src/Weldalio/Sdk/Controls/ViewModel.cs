/*
 * Base for view models that raises PropertyChanged at once on each value change made through
 * RaiseAndSetIfChanged, and separately raises RefreshRequested, which can be batched. DeferRefresh
 * increments a counter and returns a handle whose disposal decrements it. While the counter is
 * above zero, refresh requests are only recorded, and dropping it back to zero raises a single
 * RefreshRequested if any were recorded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 表示为具体<see cref="View{T}"/>服务的模型。
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private bool _refreshPending = false;
        private int _deferCount = 0;

        /// <summary>
        /// 设置属性值，并在属性值改变时触发INotifyPropertyChanged.PropertyChanged事件。
        /// </summary>
        /// <typeparam name="T">属性的类型</typeparam>
        /// <param name="backingField">属性的后备字段</param>
        /// <param name="newValue">新的属性值</param>
        /// <param name="propertyName">属性名称，默认使用调用者成员名称</param>
        /// <returns>如果属性值发生改变则为true，否则为false</returns>
        public bool RaiseAndSetIfChanged<T>(ref T backingField, T newValue, [CallerMemberName] string propertyName = "")
        {
            // Types that do not override Equals, such as List, are compared by reference here.
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
            {
                return false;
            }
            backingField = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            RequestRefresh();
            return true;
        }

        /// <summary>
        /// 在属性值改变时触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 当调用此<see cref="ViewModel"/>实例的<see cref="RaiseAndSetIfChanged{T}(ref T, T, string)"/>方法时，触发此事件。
        /// </summary>
        public event EventHandler RefreshRequested;

        /// <summary>
        /// 推迟刷新，直到释放返回的IDisposable对象为止。
        /// </summary>
        /// <returns>用于在释放时触发刷新的IDisposable对象。</returns>
        public IDisposable DeferRefresh()
        {
            // Handles can nest, and only the disposal that brings the count back to zero can raise
            // RefreshRequested. For example, with two nested handles the inner Dispose only moves
            // the count from 2 to 1.
            _deferCount++;
            return new DeferHelper(() =>
            {
                _deferCount--;
                if (_deferCount == 0 && _refreshPending)
                {
                    _refreshPending = false;
                    RefreshRequested?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// 请求刷新
        /// </summary>
        private void RequestRefresh()
        {
            if (_deferCount > 0)
            {
                _refreshPending = true;
                return;
            }
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        private class DeferHelper : IDisposable
        {
            private readonly Action _onDispose;
            private bool _disposed = false;

            public DeferHelper(Action onDispose)
            {
                _onDispose = onDispose ?? throw new ArgumentNullException(nameof(onDispose));
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                // A second Dispose does nothing, so each handle decrements the counter exactly
                // once.
                if (_disposed) return;

                if (disposing)
                {
                    _onDispose();
                }

                _disposed = true;
            }

            ~DeferHelper()
            {
                // The finalizer passes false, so the callback does not run from it. The counter is
                // decremented only by an explicit Dispose.
                Dispose(false);
            }
        }
    }


}
