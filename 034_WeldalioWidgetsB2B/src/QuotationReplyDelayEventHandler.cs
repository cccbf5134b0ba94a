using Weldalio.Core;

namespace Weldalio.Widgets.B2B
{
	/// <summary>
	/// 行情应答
	/// </summary>
	public delegate void QuotationReplyDelayEventHandler();
}
