/*
 * Declares a void callback whose only argument is a NotifyFieldsReplyArgs instance.
 */
namespace Weldalio.Widgets.B2B
{
	public delegate void QuotationNotifyFieldsReplyEventHandler(NotifyFieldsReplyArgs args);
}
