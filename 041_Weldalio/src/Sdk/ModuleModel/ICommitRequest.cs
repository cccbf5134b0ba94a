/*
 * A request flag plus a callback receiving field values grouped by Security.
 */
using Weldalio.Core;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{

	public interface ICommitRequest
	{
		bool IsCommitRequest { get; set; }
		void OnCommitDataReady(Dictionary<Security, Dictionary<Field, object>> data);
	}
}
