/*
 * Kinds of Pine script change: Created 0, Updated 1, Deleted 2.
 */
namespace Weldalio.Context
{
		public enum PineScriptChangeType
		{
				Created, Updated, Deleted
		}
}
