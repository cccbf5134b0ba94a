/*
 * Maps a number to a theme brush key through ordered, contiguous bands and builds the legend rows
 * for those bands. Setting GradientColorType picks the band list, unit suffix and multiplier
 * together; Refresh turns the list into ItemSource rows, and GetBrushKey tests a value against
 * band bounds scaled by the multiplier. The type must be set to Percentage or Million before
 * either method is used, since the band list starts unset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public class GradientColorPaletteViewModel : ViewModeBase,IBrushKeyGetter
    {
        /// <summary>
        /// Unit suffix and multiplier are set with the band list; _magnitude scales band bounds in
        /// GetBrushKey but never the legend labels.
        /// </summary>
        private string _unit;
        private double _magnitude;
        private List<GradientColorInfo> _currentGradientColorInfos;
        private GradientColorType _gradientColorType;

        public ObservableCollection<GradientColorPaletteItemViewModel> ItemSource
        {
            get => _itemSource;
            set
            {
                _itemSource = value;
                OnPropertyChanged(nameof(ItemSource));
            }
        }

        public GradientColorType GradientColorType
        {
            get => _gradientColorType;
            set
            {
                switch (value)
                {
                    case GradientColorType.Percentage:
                        {
                            _currentGradientColorInfos = _percentageColorInfos;
                            _unit = "%";
                            _magnitude = 1;
                            break;
                        }
                    case GradientColorType.Million:
                        {
                            _currentGradientColorInfos = _inflowColorInfos;
                            _unit = "亿";
                            _magnitude = 100000000;
                            break;
                        }
                    // Any other type keeps the previous band list, unit and multiplier, yet is
                    // still refreshed and stored.
                    default:
                        break;
                }
                // Refresh runs before the new type is stored, so during it the GradientColorType
                // getter still returns the previous value.
                Refresh();
                _gradientColorType = value;
                OnPropertyChanged(nameof(GradientColorType));
            }
        }

        public void Refresh()
        {
            // Clears and refills the same collection instance, so bindings to ItemSource stay
            // attached; brushes are looked up in the theme again each time, which lets a theme
            // change show up.
            ItemSource.Clear();
            foreach (var item in _currentGradientColorInfos)
            {
                string context;
                // Positive values get an explicit plus sign: with unit % the labels read -3%, 0%
                // and +2%.
                if (item.DisplayValue > 0)
                    context = $"+{item.DisplayValue}{_unit}";
                else
                    context = $"{item.DisplayValue}{_unit}";
                Brush color = Theme.Brushes[item.BrushKey];
                ItemSource.Add(new GradientColorPaletteItemViewModel
                {
                    Context = context,
                    BackgroundColor = color
                });
            }
        }

        public string GetBrushKey(double value)
        {
            foreach (var item in _currentGradientColorInfos)
            {
                // Bands are tried in order and the first whose scaled bounds hold the value wins:
                // in Percentage, 0.5 falls in the closed middle band (Brush.Gray5) while 0.6 gives
                // Brush.Red3; in Million, 160000000 is 1.6 x 10^8, inside (1.5,2.5], giving
                // Brush.Red4.
                bool isMinValid = item.IsMinInclusive ? value >= item.Min * _magnitude : value > item.Min * _magnitude;
                bool isMaxValid = item.IsMaxInclusive ? value <= item.Max * _magnitude : value < item.Max * _magnitude;
                if (isMinValid && isMaxValid)
                {
                    return item.BrushKey;
                }
            }
            // Reached when no band matches, for example for NaN, where every comparison is false.
            return "Brush.Transparent";
        }

        /// <summary>
        /// One band: bounds in units of the current multiplier, the rounded value shown in the
        /// legend, and a theme brush key; by default the lower bound is included and the upper
        /// excluded.
        /// </summary>
        private class GradientColorInfo
        {
            public double Min { get; set; }
            public double Max { get; set; }
            public double DisplayValue { get; set; }
            public string BrushKey { get; set; }
            public bool IsMaxInclusive { get; set; } = false;
            public bool IsMinInclusive { get; set; } = true;
        }

        private ObservableCollection<GradientColorPaletteItemViewModel> _itemSource = new ObservableCollection<GradientColorPaletteItemViewModel>();
        /// <summary>
        /// Bands in percent, each one unit wide around its DisplayValue; bands below zero are
        /// [Min,Max), the middle one is [-0.5,0.5] and those above are (Min,Max], so every boundary
        /// falls in the band nearer zero.
        /// </summary>
        private readonly List<GradientColorInfo> _percentageColorInfos = new List<GradientColorInfo>
        {
            new GradientColorInfo
            {
                Min = double.MinValue,
                Max = -2.5,
                DisplayValue = -3,
                BrushKey = "Brush.Green5"
            },
            new GradientColorInfo
            {
                Min = -2.5,
                Max = -1.5,
                DisplayValue = -2,
                BrushKey = "Brush.Green4",
            },
            new GradientColorInfo
            {
                Min = -1.5,
                Max = -0.5,
                DisplayValue = -1,
                BrushKey = "Brush.Green3"
            },
            new GradientColorInfo
            {
                Min = -0.5,
                Max = 0.5,
                DisplayValue = 0,
                BrushKey = "Brush.Gray5",
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 0.5,
                Max = 1.5,
                DisplayValue = 1,
                BrushKey = "Brush.Red3",
                IsMinInclusive = false,
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 1.5,
                Max = 2.5,
                DisplayValue = 2,
                BrushKey = "Brush.Red4",
                IsMinInclusive = false,
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 2.5,
                Max = double.MaxValue,
                DisplayValue = 3,
                BrushKey = "Brush.Red5",
                IsMinInclusive = false,
                IsMaxInclusive = true
            }
        };

        /// <summary>
        /// Same band layout read in units of 10^8 through _magnitude, so -2.5 here means
        /// -250000000.
        /// </summary>
        private readonly List<GradientColorInfo> _inflowColorInfos = new List<GradientColorInfo>
        {
            new GradientColorInfo
            {
                // double.MinValue and double.MaxValue leave the outer bands open; multiplied by
                // 10^8 they become negative and positive infinity, which still compare as open
                // ends.
                Min = double.MinValue,
                Max = -2.5,
                DisplayValue = -3,
                BrushKey = "Brush.Green5"
            },
            new GradientColorInfo
            {
                Min = -2.5,
                Max = -1.5,
                DisplayValue = -2,
                BrushKey = "Brush.Green4",
            },
            new GradientColorInfo
            {
                Min = -1.5,
                Max = -0.5,
                DisplayValue = -1,
                BrushKey = "Brush.Green3"
            },
            new GradientColorInfo
            {
                Min = -0.5,
                Max = 0.5,
                DisplayValue = 0,
                BrushKey = "Brush.Gray5",
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 0.5,
                Max = 1.5,
                DisplayValue = 1,
                BrushKey = "Brush.Red3",
                IsMinInclusive = false,
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 1.5,
                Max = 2.5,
                DisplayValue = 2,
                BrushKey = "Brush.Red4",
                IsMinInclusive = false,
                IsMaxInclusive = true
            },
            new GradientColorInfo
            {
                Min = 2.5,
                Max = double.MaxValue,
                DisplayValue = 3,
                BrushKey = "Brush.Red5",
                IsMinInclusive = false,
                IsMaxInclusive = true
            }
        };
    }
}
