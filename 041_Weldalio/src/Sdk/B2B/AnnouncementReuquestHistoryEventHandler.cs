/*
 * Asynchronous request for a page of announcements, given a start index and a count.
 */
using System.Threading.Tasks;
namespace Weldalio.Sdk.B2B
{
	public delegate Task<AnnouncementConciseList> AnnouncementReuquestHistoryEventHandler(int begin, int count);
}
