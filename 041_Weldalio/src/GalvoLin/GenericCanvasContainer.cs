/*
 * Hosts a single RectDrawingCanvas in the container's drawing area and exposes it as
 * DrawingCanvas. There is no interaction canvas, and starting or stopping the data feed does
 * nothing. Replot redraws that one canvas on demand.
 */
using GalvoLin.Abstractions;
using System;
using System.Windows.Controls;

namespace GalvoLin
{
    /// <summary>
    /// 1.用于展示任意画布
    /// </summary>
    public class GenericCanvasContainer : RectDrawingCanvasContainer
    {
        private RectDrawingCanvas canvas;

        public GenericCanvasContainer(bool isEnableInteraction = false)
        {
            canvas = new RectDrawingCanvas(isEnableInteraction);
            // The canvas is added to the area before the area becomes Content, so the container
            // shows it as soon as it is built.
            DrawingCanvasArea.Children.Add(canvas);
            Content = DrawingCanvasArea;
        }

        public override RectDrawingCanvas DrawingCanvas => canvas;

        /// <summary>
        /// Callers must handle a null interaction canvas from this container.
        /// </summary>
        public override InteractionCanvas InteractionCanvas => null;

        public override bool isLogicSealMember
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override void MarketChanged(string market)
        {
            throw new NotImplementedException();
        }

        public void Replot()
        {
            canvas.Replot();
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
