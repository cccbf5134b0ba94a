/*
 * Handle for a push subscription: OnPush fans each PushData out to registered handlers, either
 * synchronously or posted to the WPF dispatcher, and Cancel stops the underlying Subscription and
 * notifies cancelled handlers. Push handlers can be added at any time, and cancelled handlers
 * registered after cancellation run at once. IsBad turns true only when Cancel finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core;

namespace Weldalio.Sdk {
    public class Subscriptor : IVerifyable {
        protected Subscription _Subscription;
        enum state {
            subscribed,
            cancelled
        }
        /// <summary>
        /// Defaults to subscribed; only Cancel changes it.
        /// </summary>
        state _state;
        protected SubscriptionArgs _SubscriptionArgs;
        public SubscriptionArgs subscribe_args {
            get {
                return _SubscriptionArgs;
            }
        }

        /// <summary>
        /// Set only by Cancel in this class, after the handler lock is released.
        /// </summary>
        public bool _is_bad = false;

        private object _handler_lock = new object {};

        private List<Tuple<subscribe_push_handler, HandlingThread>> _push_handlers
            = new List<Tuple<subscribe_push_handler, HandlingThread>>();

        private List<Tuple<subscribe_cancelled_handler, HandlingThread>> _cancelled_handlers
            = new List<Tuple<subscribe_cancelled_handler, HandlingThread>>();

        private List<DispatcherOperation> _ui_dispather_operations
            = new List<DispatcherOperation> { };
        internal Subscriptor(SubscriptionArgs args, Subscription impl) {
            this._SubscriptionArgs = args;
            this._Subscription = impl;
        }

        internal void OnPush(PushData data) {
            // This locks _handler_lock, the same lock as registration and Cancel, so pushes are
            // serialized with those operations.
            lock (_handler_lock) {
                // Drops completed operations so the list does not grow with every push; operations
                // in any other status, aborted ones included, are kept for Cancel.
                if (_ui_dispather_operations.Count > 0) {
                    var deleted = _ui_dispather_operations.Where(item => item.Status != DispatcherOperationStatus.Completed).ToList();
                    _ui_dispather_operations.Clear();
                    _ui_dispather_operations = deleted;
                }
                foreach (var pair in _push_handlers) {
                    if (pair.Item2 == HandlingThread.NotUI) {
                        pair.Item1(this, data);
                    } else {
                        // Without a WPF application, UI-thread handlers are skipped for this push
                        // rather than failing.
                        if (object.ReferenceEquals(Application.Current,null)) {
                            continue;
                        }
                        _ui_dispather_operations.Add(Application.Current.Dispatcher.BeginInvoke(pair.Item1, this, data));
                    }
                }
                // The notification is posted only when there are subscription arguments, a running
                // application and MonitorService.instance.is_networ_monitor_enble() returns true;
                // the post is not tracked, so Cancel cannot abort it.
                if (this.subscribe_args != null && !object.ReferenceEquals(Application.Current, null) && MonitorService.instance.is_networ_monitor_enble()) {

                    /*
                     *  这里和 requestor 中的底层 reply 逻辑同理，等待 UI线程空闲再执行，所以必须用托管消息机制，不能直接同步调用，否则事件会堆积到UI线程上跑
                     *  托管则可使 Priority可以最小化(background),所以这些都不是很重要的逻辑可有可无，不会残影当前主逻辑的顺利进行
                     */ 
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        MonitorService.instance.no_subscribe_changed(this.subscribe_args.subscrib_info);
                    }), new object[0]);
                }
            }
        }

        public Subscriptor SetPushHandler(subscribe_push_handler handler) {
            return SetPushHandlerImpl(handler, HandlingThread.NotUI);
        }

        public Subscriptor SetPushHandlerByUiThread(subscribe_push_handler handler) {
            return SetPushHandlerImpl(handler, HandlingThread.UI);
        }

        /// <summary>
        /// Registration does not check the state; after Cancel, newly added handlers are still
        /// stored and would run on any later push.
        /// </summary>
        public Subscriptor SetPushHandlerImpl(subscribe_push_handler handler, HandlingThread thread) {
            lock (_handler_lock) {
                this._push_handlers.Add(Tuple.Create(handler, thread));
            }
            return this;
        }

        /// <summary>
        /// The underlying subscription is cancelled before the lock is taken. UI cancelled handlers
        /// use Dispatcher.Invoke, which waits for the UI thread to run them while the lock is still
        /// held. The cancelled handler list is kept, so calling Cancel again notifies them again.
        /// </summary>
        public void Cancel() {
            _Subscription.Cancel();
            lock (_handler_lock) {
                _push_handlers.Clear();
                foreach (var op in _ui_dispather_operations) {
                    op.Abort();
                }
                _ui_dispather_operations.Clear();
                _state = state.cancelled;
                foreach (var handler in _cancelled_handlers) {
                    if (handler.Item2 == HandlingThread.NotUI)
                        handler.Item1(this);
                    else {
                        Application.Current.Dispatcher.Invoke(handler.Item1, this);
                    }
                }
            }
            _is_bad = true;
        }

        public Subscriptor SetCancelledHandler(subscribe_cancelled_handler handler) {
            return SetCancelledHandlerImpl(handler, HandlingThread.NotUI);
        }

        public Subscriptor SetCancelledHandlerByUiThread(subscribe_cancelled_handler handler) {
            return SetCancelledHandlerImpl(handler, HandlingThread.UI);
        }

        /// <summary>
        /// Cases: if already cancelled, the handler runs now, synchronously or through
        /// Dispatcher.Invoke; otherwise it is queued for Cancel. ServiceProvider uses this to stop
        /// tracking the subscription.
        /// </summary>
        public Subscriptor SetCancelledHandlerImpl(subscribe_cancelled_handler handler, HandlingThread thread) {
            lock (_handler_lock) {
                if (_state == state.cancelled) {
                    if (thread == HandlingThread.NotUI)
                        handler(this);
                    else
                        Application.Current.Dispatcher.Invoke(handler, this);
                } else {
                    this._cancelled_handlers.Add(Tuple.Create(handler, thread));
                }
            }
            return this;
        }

        public bool IsBad {
            get {
                return this._is_bad;
            }
        }
    }

    //================================================================

    /// <summary>
    /// 当订阅发送数据时回调
    /// </summary>
    public delegate void subscribe_push_handler(Subscriptor handle, PushData data);

    /// <summary>
    /// 当订阅被取消的时候回调
    /// </summary>
    public delegate void subscribe_cancelled_handler(Subscriptor handle);
}
