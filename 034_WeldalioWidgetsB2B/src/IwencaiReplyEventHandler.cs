/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
using Weldalio.Core;

namespace Weldalio.Widgets.B2B
{
	public delegate void IwencaiReplyEventHandler();
}
