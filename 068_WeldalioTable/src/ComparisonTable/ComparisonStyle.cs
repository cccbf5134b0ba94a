/*
 * Holds the theme brush keys and the line thickness used to draw a comparison table. Each setter
 * goes through SetProperty, which is inherited from ViewModelBase. The values are keys, and they
 * are resolved to brushes only where they are drawn.
 */
using Weldalio.UI;
using System.Collections.Generic;

namespace Weldalio.Table.ComparisonTable
{
    public class ComparisonStyle : Core.ViewModels.ViewModelBase
    {
        string _gridLineBrushKey = BrushKeys.L1;
        public string GridLineBrushKey
        {
            get => _gridLineBrushKey;
            set => SetProperty(ref _gridLineBrushKey, value);
        }
        /// <summary>
        /// Maps a line index to a brush key, the same shape GridLineVisual.DoPlot takes as its
        /// per-line override. Adding entries to the existing dictionary does not pass through the
        /// setter. Only assigning a new dictionary does.
        /// </summary>
        Dictionary<int, string> _horizontalLineBrush = [];
        public Dictionary<int, string> HorizontalLineBrush
        {
            get => _horizontalLineBrush;
            set => SetProperty(ref _horizontalLineBrush, value);
        }

        Dictionary<int, string> _verticalLineBrush = [];
        public Dictionary<int, string> VerticalLineBrush
        {
            get => _verticalLineBrush;
            set => SetProperty(ref _verticalLineBrush, value);
        }

        string _selectBrushKey = BrushKeys.T2;
        public string SelectBrushKey
        {
            get => _selectBrushKey;
            set => SetProperty(ref _selectBrushKey, value);
        }

        string _hoverBrushKey = BrushKeys.T1;
        public string HoverBrushKey
        {
            get => _hoverBrushKey;
            set => SetProperty(ref _hoverBrushKey, value);
        }


        string _linkBrushKey = BrushKeys.T1;
        public string LinkBrushKey
        {
            get => _linkBrushKey;
            set => SetProperty(ref _linkBrushKey, value);
        }

        string _connectLineBrushKey = BrushKeys.T2;
        public string ConnectLineBrushKey
        {
            get => _connectLineBrushKey;
            set => SetProperty(ref _connectLineBrushKey, value);
        }


        double _gridLineThickness = 1;
        public double GridLineThickness
        {
            get => _gridLineThickness;
            set => SetProperty(ref _gridLineThickness, value);
        }
    }
}
