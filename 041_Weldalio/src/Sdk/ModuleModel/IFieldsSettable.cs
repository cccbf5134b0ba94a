/*
 * Exposes a settable collection of Field values.
 */
using Weldalio.Core;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{

	public interface IFieldsSettable
	{
		ICollection<Field> fields { get; set; }
	}
}
