/*
 * A business response exposing a read-only list of news flash entries, returned by QueryNewsFlash.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
	public interface IQueryNewsFlashResponse : IBusinessResponse
	{
		IReadOnlyList<INewsFlashInfo> Infos { get; }
	}
}
