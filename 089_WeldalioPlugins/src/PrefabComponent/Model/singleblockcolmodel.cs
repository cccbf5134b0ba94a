/*
 * Bindable state for one block column header. It covers which buttons and statistics show, whether
 * auto refresh is on, and the texts and brush keys for the title, highlight and percentage. Every
 * setter returns early on an equal value and otherwise calls SetProperty, so bindings are notified
 * only on real changes. SingleBlockCol binds its TitleBackgroundKey dependency property to
 * TitleBackgroundKey here.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Windows;

namespace PrefabComponent.Model
{
    public class SingleBlockColModel : ObservableObject
    {
        #region public

        /// <summary>
        /// 是否需要显示调色板icon按钮
        /// </summary>
        public Visibility IsColorPaletteBtnVisible
        {
            get => isColorPaletteBtnVisible;
            set
            {
                if (isColorPaletteBtnVisible == value)
                {
                    return;
                }

                SetProperty(ref isColorPaletteBtnVisible, value);
            }
        }

        /// <summary>
        /// 是否需要显示刷新按钮
        /// </summary>
        public Visibility IsRefreshBtnVisible
        {
            get => isRefreshBtnVisible;
            set
            {
                if (isRefreshBtnVisible == value)
                {
                    return;
                }

                SetProperty(ref isRefreshBtnVisible, value);
            }
        }

        /// <summary>
        /// 是否自动刷新
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }

                SetProperty(ref isChecked, value);
            }
        }

        /// <summary>
        /// 涨跌家数信息是否可见
        /// </summary>
        public Visibility StatisticalInformationVisible
        {
            get => statisticalInformationVisible;
            set
            {
                if (statisticalInformationVisible == value)
                {
                    return;
                }

                SetProperty(ref statisticalInformationVisible, value);
            }
        }

        /// <summary>
        /// 高亮颜色
        /// </summary>
        public string HighLightColor
        {
            get => highLightColor;
            set
            {
                // Ordinal comparison: keys that differ only in case are different keys and notify.
                if (string.Equals(highLightColor, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref highLightColor, value);
            }
        }


        /// <summary>
        /// titlepanel的背景颜色key
        /// </summary>
        public string TitleBackgroundKey
        {
            get => titleBackgroundKey;
            set
            {
                if (string.Equals(titleBackgroundKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Raising the change here is what moves the title panel's background, through the
                // binding that SingleBlockCol sets up on its own TitleBackgroundKey.
                SetProperty(ref titleBackgroundKey, value);
            }
        }


        /// <summary>
        /// 块的Btn每一项点击后对应的id
        /// </summary>
        public string BlockSelectKey
        {
            get => blockSelectKey;
            set
            {
                if (string.Equals(blockSelectKey, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref blockSelectKey, value);
            }
        }

        public string StockCountText
        {
            get => stockCountText;
            set
            {
                if (string.Equals(stockCountText, value, StringComparison.Ordinal))
                {
                    return;
                }

                // The text is stored exactly as given; no formatting or number conversion happens
                // in this model.
                SetProperty(ref stockCountText, value);
            }
        }

        public string BlockPercentageText
        {
            get => blockPercentageText;
            set
            {
                if (string.Equals(blockPercentageText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref blockPercentageText, value);
            }
        }

        public string PercentageColor
        {
            get => percentageColor;
            set
            {
                if (string.Equals(percentageColor, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Like HighLightColor this holds a brush key name, so a caller switches the
                // percentage colour by passing another key rather than a colour.
                SetProperty(ref percentageColor, value);
            }
        }


        #endregion

        #region private

        /// <summary>
        /// Left at default(Visibility), which is Visible, so the palette button is shown by
        /// default.
        /// </summary>
        private Visibility isColorPaletteBtnVisible;
        /// <summary>
        /// False by default, so auto refresh starts off.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Also starts as Visible through the enum default.
        /// </summary>
        private Visibility statisticalInformationVisible;
        /// <summary>
        /// The only text field without an initializer, so it starts as null rather than empty.
        /// </summary>
        private string blockPercentageText;
        /// <summary>
        /// Collapsed by default, unlike the other visibilities, so the refresh button appears only
        /// after a caller sets it.
        /// </summary>
        private Visibility isRefreshBtnVisible = Visibility.Collapsed;
        /// <summary>
        /// Holds a brush key name, not a colour value. Both colour fields start as the DataRise
        /// key.
        /// </summary>
        private string highLightColor = Weldalio.UI.BrushKeys.DataRise;
        private string titleBackgroundKey = string.Empty;
        private string blockSelectKey = string.Empty;
        private string stockCountText = string.Empty;
        private string percentageColor = Weldalio.UI.BrushKeys.DataRise;

        #endregion


    }
}
