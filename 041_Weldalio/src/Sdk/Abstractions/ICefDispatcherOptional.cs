/*
 * Holds a settable array of DispatchType values for a dispatcher.
 */
using Weldalio.Sdk.WebIntegration;
namespace Weldalio.Sdk.Abstractions
{
	public interface ICefDispatcherOptional
	{
		DispatchType[] DispatchTypes { get; set; }
	}
}
