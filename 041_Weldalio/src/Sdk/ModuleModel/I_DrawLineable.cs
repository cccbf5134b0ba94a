/*
 * Declares polyline, column, candle and American line drawing methods plus BeginDraw and EndDrwa.
 */
using System.Collections.Generic;
namespace Weldalio.Sdk.ModuleModel
{
	public interface I_DrawLineable
	{
		void drawPloyLine(List<PolylinePpoint> data);

		void drawColumnLine();

		void drawCandleLine();

		void drawAmericanLine();

		void BeginDraw();

		void EndDrwa();
	}
}
