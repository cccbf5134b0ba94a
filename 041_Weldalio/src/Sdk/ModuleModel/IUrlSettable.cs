/*
 * Exposes one settable string property, url.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IUrlSettable
	{
		string url { get; set; }
	}
}
