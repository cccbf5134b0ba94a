/*
 * Declares a DoOtherRequestorHandler event and a settable IsShow flag.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IDoOtherRequestor
	{
		event DoOtherRequestorHandler DoOtherRequestorEvent;
		bool IsShow { get; set; }
	}
}
