/*
 * Holds what a painted grid needs to draw one cell: its value and text, brush keys resolved
 * through Theme.Brushes, layout rectangles, sticky-note and number markers, and a tick counter
 * that clears a temporary background. Marker images are cached per cell. The CheckNumber setter
 * drops the cached number image so that the next GetDisplayIconImage call looks it up again.
 */
using Weldalio.Interface;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class CellDataModel : IPaintGridCellModel
    {
        /// <summary>
        /// Counts timer ticks while a background key is set; ResetBackgroundTimer puts it back to
        /// 0.
        /// </summary>
        private int _timeCount; //记录时间用

        public double Value { get; set; }
        public string DisplayText { get; set; } = string.Empty;
        public bool IsTextDisabled { get; set; }
        public bool IsShowMainContractBorder { get; set; }
        public string ForegroundBrushKey { get; set; }

        private DrawingImage _stickyCountImg; //便签图标缓存
        private DrawingImage _checkNumberImg; //编号图标缓存
        private DrawingImage _headerImg;

        /// <summary>
        /// When IsTextDisabled is set, rise or Red6 keys become Red5, fall or Green6 keys become
        /// Green5, and empty, C2 or Gray8 keys become Gray6; any other key is kept. An enabled cell
        /// with no key falls back to C2.
        /// </summary>
        public Brush ForegroundBrush
        {
            get
            {
                var brushKey = ForegroundBrushKey;

                //设置置灰颜色
                if (IsTextDisabled)
                {
                    if (ForegroundBrushKey == BrushKeys.DataRise || ForegroundBrushKey == BrushKeys.Red6)
                    {
                        brushKey = BrushKeys.Red5;
                    }
                    else if (ForegroundBrushKey == BrushKeys.DataFall || ForegroundBrushKey == BrushKeys.Green6)
                    {
                        brushKey = BrushKeys.Green5;
                    }
                    else if (string.IsNullOrEmpty(ForegroundBrushKey) || 
                             ForegroundBrushKey == BrushKeys.C2 || 
                             ForegroundBrushKey == BrushKeys.Gray8)
                    {
                        brushKey = BrushKeys.Gray6;
                    }
                }

                if (string.IsNullOrEmpty(brushKey))
                {
                    return Theme.Brushes[BrushKeys.C2];
                }

                return Theme.Brushes[brushKey];
            }
        }

        public string BackgroundBrushKey { get; set; }

        /// <summary>
        /// With no key there is no background brush at all (null), rather than a theme default.
        /// </summary>
        public Brush BackgroundBrush
        {
            get
            {
                if (string.IsNullOrEmpty(BackgroundBrushKey))
                {
                    return null;
                }

                return Theme.Brushes[BackgroundBrushKey];
            }
        }

        public bool IsUnderLine { get; set; }
        public bool IsBold { get; set; }
        public Field Field { get; private set; }
        public double SourceData { get; set; } = double.NaN;
        public long SourceDateTime { get; set; } = -1;
        public Security Security { get; private set; }

        public bool IsMainContractor { get; set; } // 期货判断是否是主力合约，不是主力合约要画×
        public string StickyDatetime { get; set; } // 便签首次添加时间，用来判断便签显示角标
        public string StickyContent { get; set; } // 便签显示内容
        public string StickyTitle { get; set; } = string.Empty;

        public int StickyCount { get; set; } // 便签数量
        public Rect CurrentCellRect { get; set; } = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Unlike CurrentCellRect, this and MarkerRect are fields, so callers can change their
        /// members in place, for example SecurityNameRect.X.
        /// </summary>
        public Rect SecurityNameRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Only a different value clears the cached number image; setting the same value again
        /// keeps it.
        /// </summary>
        public string CheckNumber // 期货编号
        {
            get => _checkNumber;
            set
            {
                if (_checkNumber != value)
                {
                    _checkNumberImg = null;
                }

                _checkNumber = value;
            }
        }

        private string _checkNumber = string.Empty;

        public Rect MarkerRect = new Rect(0, 0, 0, 0);

        public CellValueFormat CellFormat { get; set; }

        // 表头图标相关属性
        public string HeaderImgStr
        {
            get => _headerImgStr;
            set => _headerImgStr = value;
        }

        private string _headerImgStr = string.Empty;

        /// <summary>
        /// A null security is replaced by Security.BadSecurity, and the private setter means
        /// Security stays non-null afterwards.
        /// </summary>
        public CellDataModel(Field field, Security security = null)
        {
            Field = field;
            Security = security ?? Security.BadSecurity;
        }

        public void ResetBackgroundTimer()
        {
            _timeCount = 0;
        }

        //return true表示取消背景颜色
        public bool SecurityPaintGirdWidget_BackgroundTimerEvent()
        {
            // Counting only happens while BackgroundBrushKey is set. Starting from 0, the sixth
            // call sees 6 > 5, clears the key, resets the counter and returns true; every other
            // call returns false.
            if (!string.IsNullOrEmpty(BackgroundBrushKey))
            {
                _timeCount++;
                if (_timeCount > 5)
                {
                    BackgroundBrushKey = string.Empty;
                    _timeCount = 0;
                    return true;
                }
            }

            return false;
        }

        // 获取绘制需要的Icon图片
        public DrawingImage GetDisplayIconImage()
        {
            // A positive StickyCount takes precedence over CheckNumber. Each image is fetched from
            // Theme.DrawingImages once and reused. The sticky image is kept for the life of the
            // cell. The number key is "DrawingGroup.Marker." plus CheckNumber, so "A" gives
            // "DrawingGroup.Marker.A".
            if (StickyCount > 0)
            {
                return _stickyCountImg ??= Theme.DrawingImages["DrawingGroup.Marker.T"];
            }

            if (!string.IsNullOrEmpty(CheckNumber))
            {
                return _checkNumberImg ??= Theme.DrawingImages["DrawingGroup.Marker." + CheckNumber];
            }

            return null;
        }

        public DrawingImage GetHeaderIconImage()
        {
            // Unlike the marker icons, this looks the image up on every call and overwrites
            // _headerImg each time.
            if (!string.IsNullOrEmpty(HeaderImgStr))
            {
                _headerImg = Theme.DrawingImages[HeaderImgStr];
                return _headerImg;
            }

            return null;
        }
    }
}
