/*
 * Holds one settable flag, IsFeedBackShow.
 */
namespace Weldalio.Widgets.Abstractions
{

	public interface ILimitupGeneConfigurable
	{
		bool IsFeedBackShow { get; set; }
	}
}
