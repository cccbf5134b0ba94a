/*
 * A write-only indicator key set plus a read-only full-indicators flag.
 */
using System.Collections.Generic;
namespace Weldalio.Sdk
{
	public interface i_indictorKeys_settable
	{
		HashSet<string> indicatorKeys { set; }

		bool IsFullIndicators { get; }
	}
}
