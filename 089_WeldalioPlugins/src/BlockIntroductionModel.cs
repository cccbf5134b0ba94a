/*
 * Holds the display state of a block introduction as change-notifying properties: texts to show, a
 * list of strings to highlight, a highlight resource key, padding and several font sizes. Each
 * setter compares the new value with the stored one and raises PropertyChanged only on a real
 * change. CallerMemberName fills in the property name, so bindings refresh without redundant
 * notifications. HighLightBrushKey matches the name at the end of the Model.HighLightBrushKey path
 * that BlockIntroduction binds its highlight colour to.
 */
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Weldalio.Plugins
{
    public class BlockIntroductionModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Padding starts at 8 on all four sides. Thickness compares by value, so assigning another
        /// new Thickness(8) raises no notification.
        /// </summary>
        private Thickness _padding = new Thickness(8);
        public Thickness Padding
        {
            get => _padding;
            set
            {
                if (_padding != value)
                {
                    _padding = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts at 0 until assigned, like the other font sizes here.
        /// </summary>
        private double _titleFontSize;
        public double TitleFontSize
        {
            get => _titleFontSize;
            set
            {
                if (_titleFontSize != value)
                {
                    _titleFontSize = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Lists compare by reference. Adding or removing items in the existing list raises
        /// nothing; only assigning a different list instance notifies bindings.
        /// </summary>
        private List<string> _blockHighText = new List<string>();
        //需要高亮的文本集
        public List<string> BlockHighText
        {
            get => _blockHighText;
            set
            {
                if (_blockHighText != value)
                {
                    _blockHighText = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Holds a resource key name, not a brush. It starts null, and BlockIntroduction's change
        /// callback ignores a null key.
        /// </summary>
        private string _highLightBrushKey;
        //高亮文本颜色
        public string HighLightBrushKey
        {
            get => _highLightBrushKey;
            set
            {
                if (_highLightBrushKey != value)
                {
                    _highLightBrushKey = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, unlike LeadingStockText and
        /// HighLightBrushKey. String != compares contents, so assigning equal text raises nothing.
        /// </summary>
        private string _blockFullText = "";
        //板块全名
        public string BlockFullText
        {
            get => _blockFullText;
            set
            {
                if (_blockFullText != value)
                {
                    _blockFullText = value;
                    OnPropertyChanged();
                }
            }
        }





        private string _leadingStockText;
        //龙头股名字
        public string LeadingStockText
        {
            get => _leadingStockText;
            set
            {
                if (_leadingStockText != value)
                {
                    _leadingStockText = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The != check on doubles treats NaN as always changed, since NaN != NaN. Assigning NaN
        /// twice therefore notifies both times.
        /// </summary>
        private double _leadingStockFontSize;
        public double LeadingStockFontSize
        {
            get => _leadingStockFontSize;
            set
            {
                if (_leadingStockFontSize != value)
                {
                    _leadingStockFontSize = value;
                    OnPropertyChanged();
                }
            }
        }
        private double _blockIntroductionFontSize;
        public double BlockIntroductionFontSize
        {
            get => _blockIntroductionFontSize;
            set
            {
                if (_blockIntroductionFontSize != value)
                {
                    _blockIntroductionFontSize = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, like BadIntroduction.
        /// </summary>
        private string _blockIntroduction=string.Empty;
        //版块介绍
        public string BlockIntroduction
        {
            get => _blockIntroduction;
            set
            {
                if (_blockIntroduction != value)
                {
                    _blockIntroduction = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _badIntroduction = string.Empty;
        public string BadIntroduction
        {
            get => _badIntroduction;
            set
            {
                if (_badIntroduction != value)
                {
                    _badIntroduction = value;
                    OnPropertyChanged();
                }
            }
        }


        private double _stockTagFontSize;
        public double StockTagFontSize
        {
            get => _stockTagFontSize;
            set
            {
                if (_stockTagFontSize != value)
                {
                    _stockTagFontSize = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters rely on CallerMemberName to supply their own name. A null or empty name passed
        /// explicitly tells WPF bindings that every property changed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
