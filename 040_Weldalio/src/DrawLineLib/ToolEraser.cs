/*
 * Deletes the topmost unlocked graphic under a click and shows a hit cursor while the mouse is
 * over any graphic. Both handlers search GraphicsList from the end and count a MakeHitTest result
 * of 0 as a hit, so a click acts on the graphic the cursor marked.
 */
using Weldalio.DataVisualization.Component.UniversalComponent;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.ConfigModels;
using Weldalio.DrawLineLib.Graphics;
using Weldalio.Resource.Cursors;
using System.Linq;
using System.Windows.Input;

namespace Weldalio.DrawLineLib
{
    public class ToolEraser : Tool
    {
        /// <summary>
        /// Cursor shown over a graphic; ToolCursor is shown elsewhere.
        /// </summary>
        private Cursor hitCursor;

        public ToolEraser()
        {
            this.hitCursor = CursorManager.Cursors.EraserHit;
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            System.Windows.Point point = e.GetPosition(this.CurChartFunction.CurrentCanvas);
            GraphicsBase? itemHit = null;
            // Walks backward from the last graphic, and the first hit ends the search. A locked
            // graphic on top therefore shows the unlock tip and shields any graphic beneath it.
            for (int i = CurChartFunction.GraphicsList.Count - 1; i >= 0; i--)
            {
                var item = CurChartFunction.GraphicsList[i];
                if (item.MakeHitTest(point) == 0)
                {
                    if (item.Locked == false)
                    {
                        itemHit = item;
                        break;
                    }
                    else
                    {
                        DrawlineManager.GetInstance().ShowUnlockTipBox("Common.TipBox.UnLockDrawline", "");
                        break;
                    }
                }
            }
            // After a removal the manager switches back to the pointer tool, and the chart's
            // drawings are saved through SaveDataToXml with all three flags set to true.
            if (itemHit != null)
            {
                CurChartFunction.GraphicsList.Remove(itemHit);
                DrawlineManager.GetInstance().ToolType = ToolType.Pointer;
                DrawlineCloudStorageManager.GetInstance().SaveDataToXml(CurChartFunction, true, true, true);
            }
        }

        public override bool OnMouseMove(MouseEventArgs mouseArgs)
        {
            var point = mouseArgs.GetPosition(this.CurChartFunction.CurrentCanvas);
            // LastOrDefault gives the same graphic the reverse loop in OnMouseDown finds first,
            // locked or not.
            var itemHit = CurChartFunction.GraphicsList.LastOrDefault(item => item.MakeHitTest(point) == 0);
            if (itemHit != null)
            {
                CurChartFunction.SetCursor(this.hitCursor);
            }
            else
            {
                CurChartFunction.SetCursor(ToolCursor);
            }
            return false;
        }
    }
}
