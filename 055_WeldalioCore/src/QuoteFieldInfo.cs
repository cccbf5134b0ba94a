/*
 * Describes a quote field by its name, held as a MuiString.
 */
using Weldalio.Core;

namespace Weldalio.Core
{
	public class QuoteFieldInfo
	{
		public MuiString Name { get; set; }
	}
}
