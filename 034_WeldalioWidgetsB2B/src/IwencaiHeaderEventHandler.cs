/*
 * Declares a void callback that receives a list of IwencaiField values, passed as HeadChanged.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Widgets.B2B
{
	public delegate void IwencaiHeaderEventHandler(List<IwencaiField> HeadChanged);
}
