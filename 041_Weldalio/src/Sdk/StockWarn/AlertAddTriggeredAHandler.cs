/*
 * Callback taking a Security and an ImageType for an alert.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
namespace Weldalio.Sdk.StockWarn
{
	public delegate void AlertAddTriggerredAHandler(Security se, ImageType type);
}
