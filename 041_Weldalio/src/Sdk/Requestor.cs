/*
 * Promise-like handle for one request. The transport reports completion through OnDone or OnFail,
 * which dispatch every queued handler and then store the result and state; handlers registered
 * afterwards run at once with the stored result. Each handler runs either synchronously on the
 * reporting or registering thread or is posted to the WPF dispatcher, whose pending operations are
 * kept so Cancel can abort them. Handler lists, stored results and the state are changed under
 * _deferred_lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace Weldalio.Sdk {
    /// <summary>
    /// Requestor 是一个请求结果的 "监听类" （也可以是一个Promise的实现）
    /// 你可以设置监听某个特定元组。
    /// 比如我们请求一个数据 你监听了成功和失败 回调的话，
    /// 该Requestor驱动的HttpRequest 或者 TcpRequest 完成之后，就会分发该数据的"监听者们"
    /// 如果这个 Requestor 之前已经获取过了数据，那么再创建的新的 Requestor 添加监听后，就会立马返回数据
    /// </summary>
    public class Requestor {

        public is_ui_handled_state _is_ui_handled_state;

        /// <summary>
        /// 本次请求的参数
        /// </summary>
        public RequestArgs request_args { get; private set; }

        /// <summary>
        /// Its token is the one ServiceProvider.QuickRequest hands to SendAsync; Cancel signals it
        /// last.
        /// </summary>
        readonly CancellationTokenSource _cts;

        /// <summary>
        /// 本次请求的实现体，把需要些发送数据包的逻辑抽象到BaseRequest .
        /// 比如HttpRequest 就会把 HTTP 的发送接收逻辑写在此
        /// </summary>
        public RequestState _state;
        /// <summary>
        /// Set by ServiceProvider.QuickRequest before SendAsync runs; Cancel calls its Cancel and
        /// then drops the reference.
        /// </summary>
        public BaseRequest request;
        private ReplyData _ReplyData;
        private FailData _fail_data;
        readonly object _deferred_lock = new object { };
        readonly List<Tuple<RequestRepliedEventHandler, HandlingThread>> RequestRepliedEventHandlers = new List<Tuple<RequestRepliedEventHandler, HandlingThread>>();
        readonly List<Tuple<request_fail_handler, HandlingThread>> _fail_handlers = new List<Tuple<request_fail_handler, HandlingThread>>();
        readonly List<Tuple<request_cancelled_handler, HandlingThread>> _cancelled_handlers = new List<Tuple<request_cancelled_handler, HandlingThread>>();
        /// <summary>
        /// Tracks UI-thread work posted by OnDone, OnFail and the registration methods; posts of
        /// cancelled handlers made by Cancel are not added.
        /// </summary>
        readonly List<DispatcherOperation> _ui_dispather_operations = new List<DispatcherOperation>();


        internal Requestor(RequestArgs args, CancellationTokenSource source) {
            this.request_args = args;
            this._cts = source;
        }

        /// <summary>
        /// Handlers run while the lock is held; the stored data and the Handled state are set only
        /// after all of them have been dispatched.
        /// </summary>
        internal void OnDone(ReplyData data) {
            lock (_deferred_lock) {
                foreach (var pair in RequestRepliedEventHandlers) {
                    if (pair.Item2 == HandlingThread.NotUI) {
                        pair.Item1.Invoke(this, data);
                    } else {
                        _ui_dispather_operations.Add(Application.Current?.Dispatcher?.BeginInvoke(pair.Item1, this, data));
                    }
                }
                this._ReplyData = data;
                this._state = RequestState.Handled;
            }
        }

        internal void OnFail(FailData data) {
            lock (_deferred_lock) {
                foreach (var pair in _fail_handlers) {
                    if (pair.Item2 == HandlingThread.NotUI) {
                        pair.Item1.Invoke(this, data);
                    } else {
                        _ui_dispather_operations.Add(Application.Current.Dispatcher.BeginInvoke(pair.Item1, this, data));
                    }
                }
                this._fail_data = data;
                this._state = RequestState.Rejected;
            }
        }

        /// <summary>
        /// Registers a reply handler that runs on the thread delivering the reply, or on the
        /// caller's thread if the reply is already stored.
        /// </summary>
        public Requestor RequestReplied(RequestRepliedEventHandler handler) {
            return InternalHandleRequestReplied(handler, HandlingThread.NotUI);
        }

        /// <summary>
        /// Same as RequestReplied, but the handler is posted to the WPF dispatcher, so a running
        /// Application is required.
        /// </summary>
        public Requestor DoneUI(RequestRepliedEventHandler handler) {
            return InternalHandleRequestReplied(handler, HandlingThread.UI);
        }

        /// <summary>
        /// Cases: Handled replays the stored reply now; Responding queues the handler for OnDone;
        /// any other state, such as Rejected or Cancelled, drops it silently while still returning
        /// this for chaining.
        /// </summary>
        private Requestor InternalHandleRequestReplied(RequestRepliedEventHandler handler, HandlingThread thread) {
            lock (_deferred_lock) {

                if (this._state == RequestState.Handled) {
                    if (thread == HandlingThread.NotUI)
                        handler(this, this._ReplyData);
                    else {
                        _ui_dispather_operations.Add(Application.Current.Dispatcher.BeginInvoke(handler, this, this._ReplyData));
                    }
                } else if (_state == RequestState.Responding) {
                    this.RequestRepliedEventHandlers.Add(Tuple.Create(handler, thread));
                }
            }
            return this;
        }

        public Requestor Fail(request_fail_handler handler) {
            return FailImpl(handler, HandlingThread.NotUI);
        }

        public Requestor FailUI(request_fail_handler handler) {
            return FailImpl(handler, HandlingThread.UI);
        }
        /// <summary>
        /// Works like InternalHandleRequestReplied for failures: Rejected replays the stored
        /// FailData, Responding queues, and other states drop the handler.
        /// </summary>
        public Requestor FailImpl(request_fail_handler handler, HandlingThread thread) {
            lock (_deferred_lock) {

                if (this._state == RequestState.Rejected) {
                    if (thread == HandlingThread.NotUI)
                        handler(this, this._fail_data);
                    else {
                        _ui_dispather_operations.Add(Application.Current.Dispatcher.BeginInvoke(handler, this, this._fail_data));
                    }

                } else if (this._state == RequestState.Responding) {
                    this._fail_handlers.Add(Tuple.Create(handler,thread));
                }
            }
            return this;
        }

        public Requestor SetAlwaysHandler(request_always_handler handler) {
            return SetAlwaysHandlerImpl(handler, HandlingThread.NotUI);
        }

        public Requestor SetAlwaysHandlerByUiThread(request_always_handler handler) {
            return SetAlwaysHandlerImpl(handler, HandlingThread.UI);
        }
        /// <summary>
        /// Wraps the handler twice so it fires on whichever outcome arrives; each wrapper follows
        /// the state rules of its own path, so registering after a success runs it once through the
        /// reply path and the fail wrapper is dropped.
        /// </summary>
        public Requestor SetAlwaysHandlerImpl(request_always_handler handler, HandlingThread thread) {
            return
                InternalHandleRequestReplied(
                    (request, data) => handler(request),
                    thread
                ).FailImpl(
                    (request, data) => handler(request),
                    thread
                );
        }

        public Requestor SetCancelledHandler(request_cancelled_handler handler) {
            return SetCancelledHandlerImpl(handler, HandlingThread.NotUI);
        }

        public Requestor SetCancelledHandlerByUiThread(request_cancelled_handler handler) {
            return SetCancelledHandlerImpl(handler, HandlingThread.UI);
        }

        /// <summary>
        /// Unlike the other registrations, this queues the handler in every state except Cancelled,
        /// including after a reply or failure.
        /// </summary>
        public Requestor SetCancelledHandlerImpl(request_cancelled_handler handler, HandlingThread thread) {
            lock (_deferred_lock) {
                if (this._state == RequestState.Cancelled) {
                    if (this._state == RequestState.Cancelled) {
                        if (thread == HandlingThread.NotUI)
                            handler(this);
                        else {
                            _ui_dispather_operations.Add(Application.Current.Dispatcher.BeginInvoke(handler, this));
                        }
                    }
                } else {
                    this._cancelled_handlers.Add(Tuple.Create(handler, thread));
                }
            }
            return this;
        }

        /// <summary>
        /// Order: the transport is cancelled first, then pending UI posts are aborted and reply
        /// handlers, fail handlers and results are discarded, so a later OnDone or OnFail finds
        /// nothing queued. Cancelled handlers run once and are cleared, request_args becomes null,
        /// and the token source is signalled last; any exception from that, such as
        /// ObjectDisposedException from a disposed source, is swallowed.
        /// </summary>
        public void Cancel() {

            if (request != null) {
                request.Cancel();
                request = null;
            }

            lock (_deferred_lock) {

                foreach (var op in _ui_dispather_operations) {
                    op.Abort();
                }
                _ui_dispather_operations.Clear();
                RequestRepliedEventHandlers.Clear();
                _fail_handlers.Clear();

                this._ReplyData = null;
                this._fail_data = null;
                this._state = RequestState.Cancelled;

                foreach (var handler in _cancelled_handlers) {
                    if (handler.Item2 == HandlingThread.NotUI) {
                        handler.Item1(this);
                    } else {
                        // This post is not tracked, so it cannot be aborted later.
                        Application.Current.Dispatcher.BeginInvoke(handler.Item1, this);
                    }
                }
                _cancelled_handlers.Clear();

                this.request_args = null;
            }

            try {
                _cts.Cancel();
            }catch (Exception) {

            }
        }
    }

    //==========================================================================
    // Request handler definitions
    //--------------------------------------------------------------------------

    /// <summary>
    /// 当请求回复的时候
    /// </summary>
    /// <param name="request">本次请求</param>
    /// <param name="data">请求结果</param>
    public delegate void RequestRepliedEventHandler(Requestor request, ReplyData data);


    /// <summary>
    /// 当请求返回错误的时候的回调
    /// </summary>
    /// <param name="request">本次请求</param>
    /// <param name="data">错误信息</param>
    public delegate void request_fail_handler(Requestor request,FailData data);


    /// <summary>
    /// 无论是成功返回还是失败后，最终都会调用的addchange
    /// </summary>
    /// <param name="request"></param>
    public delegate void request_always_handler(Requestor request);


    /// <summary>
    /// 当请求被取消了的回调
    /// </summary>
    /// <param name="request">本次请求</param>
    public delegate void request_cancelled_handler(Requestor request);
}
