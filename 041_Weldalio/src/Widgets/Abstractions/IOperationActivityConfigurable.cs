/*
 * Holds one settable string key, SuperTransTitleKey.
 */
namespace Weldalio.Widgets.Abstractions
{
	public interface IOperationActivityConfigurable
	{
		string SuperTransTitleKey { get; set; }
	}
}
