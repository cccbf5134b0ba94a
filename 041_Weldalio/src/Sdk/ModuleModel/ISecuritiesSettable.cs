/*
 * Exposes a settable collection of Security values.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
	public interface ISecuritiesSettable
	{
		System.Collections.Generic.ICollection<Security> securities { get; set; }
	}
}
