/*
 * Exposes a block name, its securities and its IDDtos definitions as settable properties, with the
 * same types ShowStrategySaveWindow takes.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
	public interface ILocalStrategySettable
	{
		string BlockName { get; set; }
		ICollection<Security> Securities { get; set; }
		ICollection<IDDtos> Defs { get; set; }
	}
}
