/*
 * Declares SetSortedId, which takes one Weldalio.Core.Field.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.ModuleModel
{
	public interface ISortIdSettable
	{
		void SetSortedId(Weldalio.Core.Field field);
	}
}
