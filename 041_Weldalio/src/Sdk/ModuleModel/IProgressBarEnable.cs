/*
 * Exposes one settable Enabled flag for a progress bar.
 */
namespace Weldalio.Sdk.ModuleModel
{
	public interface IProgressBarEnable
	{
		bool Enabled { get; set; }
	}
}
