/*
 * Wraps a WPF Dispatcher supplied by the caller. Post queues the action with BeginInvoke and
 * returns without waiting, and CheckAccess reports whether the calling thread is the dispatcher's
 * thread.
 */
using System;
using System.Windows.Threading;
using Weldalio.Sdk.StockWarn.Core.Abstractions;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>
	/// IUiDispatcher 的生产实现：包一个 WPF Dispatcher。
	/// 由调用方传入所需线程的 Dispatcher。
	/// </summary>
	public sealed class WpfUiDispatcher : IUiDispatcher
	{
		private readonly Dispatcher _dispatcher;

		public WpfUiDispatcher(Dispatcher dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public void Post(Action action)
		{
			_dispatcher.BeginInvoke(action);
		}

		public bool CheckAccess() => _dispatcher.CheckAccess();
	}
}
