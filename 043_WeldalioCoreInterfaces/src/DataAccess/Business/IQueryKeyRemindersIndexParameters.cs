/*
 * Carries the security plus the page number and page size for a key-reminders index query.
 */
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
	public interface IQueryKeyRemindersIndexParameters
	{
		Security Security { get; set; }
		int Page { get; set; }
		int Size { get; set; }
	}
}
