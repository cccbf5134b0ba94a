/*
 * Exposes one settable integer, Index.
 */
using System;
namespace Weldalio.Sdk.ModuleModel
{
	public interface IIndexSettable
	{
		int Index { get; set; }
	}
}
