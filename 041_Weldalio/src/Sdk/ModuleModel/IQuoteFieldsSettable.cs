/*
 * Exposes a settable collection of QuoteField values.
 */
using Weldalio.Core;
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{

	public interface IQuoteFieldsSettable
	{
		ICollection<QuoteField> fields { get; set; }
	}
}
