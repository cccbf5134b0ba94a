/*
 * Sets the default indicator key set stored under a given name.
 */
using System.Collections.Generic;
namespace Weldalio.Sdk.Interface
{

	public interface ISmallWindowIndicatorConfig
	{
		void SetDefaultIndicators(HashSet<string> list, string name);
	}
}
