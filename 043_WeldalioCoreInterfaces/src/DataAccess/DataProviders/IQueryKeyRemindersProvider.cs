/*
 * Exposes two async key-reminders queries. The detail query takes a security-only parameter
 * object, and the index query adds page and size; CreateKeyRemindersDetailParameter and
 * CreateKeyRemindersIndexParameter build these objects.
 */
using System.Threading.Tasks;

using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Core.Interfaces.DataAccess.DataProviders
{
	public interface IQueryKeyRemindersProvider
	{
		Task<IQueryKeyRemindersDetailResponse> QueryKeyRemindersDetail(IQueryKeyRemindersDetailParameters parameters);

		Task<IQueryKeyRemindersIndexResponse> QueryKeyRemindersIndex(IQueryKeyRemindersIndexParameters parameters);
	}
}
