/*
 * Declares one parameterless method, SetIsRead, to mark an item read.
 */
namespace Weldalio.Sdk.B2B
{
	public interface IAnnouncementReadSettable
	{
		void SetIsRead();
	}
}
