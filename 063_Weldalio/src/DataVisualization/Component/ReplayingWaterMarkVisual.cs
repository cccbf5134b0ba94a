/*
 * Shows a replay watermark image at the bottom-left of the master chart's plot area while replay
 * is on. Events carrying BoolArgs decide whether the image is added or deleted; layout events
 * without BoolArgs redraw an image already on the chart so it follows the new plot area. The image
 * file is chosen by theme and cached per theme, and one visual object is created on first show and
 * reused for later additions and removals.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.BusinessModule;
using System.Windows.Media.Imaging;

namespace Weldalio.DataVisualization.Component
{
    public class ReplayingWaterMarkVisual : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        #region Parameters
        /// <summary>
        /// Both files are resolved from the application base directory, not the working directory.
        /// </summary>
        private string _imgBlackPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\ReplayingWaterMark_Black.png");
        private string _imgWhitePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res\\WaterMark\\ReplayingWaterMark_White.png");

        private BitmapImage? _blackWaterMark;
        /// <summary>
        /// The light theme uses the white file and every other theme name uses the black one; each
        /// bitmap loads on first use and is then reused.
        /// </summary>
        private BitmapImage _waterMarkImage
        {
            get
            {
                // Exact, case-sensitive match on the theme name.
                if (ResourcesManager.Current.ThemeName.Equals("ThemeLight"))
                {
                    
                    if(_whiteWaterMark == null)
                    {
                        _whiteWaterMark = new BitmapImage(new Uri(_imgWhitePath));
                    }
                    return _whiteWaterMark;
                }
                if (_blackWaterMark == null)
                {
                    _blackWaterMark = new BitmapImage(new Uri(_imgBlackPath));
                }
                return _blackWaterMark;
            }
        }

        private BitmapImage? _whiteWaterMark;
        /// <summary>
        /// Null until the first show; kept after deletion so it can be added again.
        /// </summary>
        private Weldalio.Common.IImageVisual? _waterMarkVisual;
        #endregion


        #region Properties
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public ComponentType componentType { get { return ComponentType.ChartReplayingWaterMark; } }
        /// <summary>
        /// Must list the event types OnNotifyCustomizedEvent reacts to.
        /// </summary>
        public List<EventType>? NeededEvents { get; set; } = new List<EventType>() 
        {
            EventType.ReplayingFlagChanged,
            EventType.BaseVisualChanged,
            EventType.DPSetChanged
        };
        public bool IsNeedReverseNotify { get; set; }
        public IOuterDataProvider? DataProvider { get; set; }
        public IGetContainer? Containers { get; set; }
        #endregion

        #region Constructors

        public ReplayingWaterMarkVisual(){ }
        #endregion

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.ReplayingFlagChanged || type == EventType.BaseVisualChanged || type == EventType.DPSetChanged)
            {
                BoolArgs args = e as BoolArgs;
                if (args != null)
                {
                    // BoolArgs.IsTrue is the show flag.
                    ResetWaterMark(args.IsTrue);
                }
                else if (_waterMarkVisual != null) {
                    // With no flag, current presence on the chart is used instead, so a shown
                    // image is re-laid out and a hidden one gets a delete request; a null
                    // container yields false.
                    ResetWaterMark(Containers?.MasterChart.IsContainsVisual(_waterMarkVisual) ?? false);
                }
            }
        }


        private void ResetWaterMark(bool isShow)
        {
            if (isShow)
            {
                // Created once and reused across shows.
                if(_waterMarkVisual == null)
                {
                    _waterMarkVisual = new Weldalio.Common.ImageVisual();
                }
                // Parameters are rebuilt before the add check so the visual carries the current
                // plot area, including when it is already shown.
                InitVisual();
                // Adds only when the container reports it absent, so repeated true flags don't add
                // it twice; a null container skips this.
                if (Containers?.MasterChart.IsContainsVisual(_waterMarkVisual) == false)
                {
                    Containers?.MasterChart.AdjustVisuals(_waterMarkVisual, VisualType.ImageVisual, VisualLevelType.backgroundImage);
                }
            }
            else if (_waterMarkVisual != null) {
                // Delete request only; the visual object is kept for reuse.
                Containers?.MasterChart.AdjustVisuals(_waterMarkVisual, VisualType.ImageVisual, VisualLevelType.backgroundImage, CurdType.Delete);
            }
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        private void InitVisual()
        {
            // Old parameters are cleared first so repeated layout events don't stack images.
            _waterMarkVisual?.Paramters.Clear();
            var plotArea = Containers?.MasterChart.GetPlotAreaData().GetPlotArea();
            // Without a container or plot area the visual is left with no parameters and is not
            // redrawn.
            if (!plotArea.HasValue)
            {
                return;
            }
            ImageParameter para = new ImageParameter();
            para.ImageSource = _waterMarkImage;
            // For a 100×40 image and plot bottom-left (10, 300), the rectangle runs from (60, 260)
            // to (160, 300): resting on the bottom edge, inset by half the image width.
            Point leftTop = new Point(plotArea.Value.BottomLeft.X + _waterMarkImage.Width / 2, (double)plotArea.Value.BottomLeft.Y - _waterMarkImage.Height);
            Point rightBottom = new Point(leftTop.X + _waterMarkImage.Width, leftTop.Y + _waterMarkImage.Height);
            para.ImageRect = new Rect(leftTop, rightBottom);
            _waterMarkVisual?.Paramters.Add(para);
            // Redraws with the new rectangle.
            _waterMarkVisual?.DoPlot();
        }

        /// <summary>
        /// No external subscriptions; the chart's events drive everything.
        /// </summary>
        public void RegistComponent()
        {

        }

        public void RemoveComponent()
        {

        }
    }
}
