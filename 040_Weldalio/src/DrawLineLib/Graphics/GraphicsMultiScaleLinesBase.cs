/*
 * Interface for graphics that can restore their default values.
 */
using System.Windows;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Models;

namespace Weldalio.DrawLineLib.Graphics
{
	public interface GraphicsMultiScaleLinesBase
	{
		void ResetDefaultValue();
	}
}
