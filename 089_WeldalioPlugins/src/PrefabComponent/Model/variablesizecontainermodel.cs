/*
 * Bindable settings for VariableSizeContainer and the tree that describes its layout. The
 * container binds its Config to Config here and rebuilds its grid whenever the value changes.
 * LayoutModel nodes nest through Childrens, and leaf nodes become content cells.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrefabComponent.Model
{
    public class VariableSizeContainerModel : ObservableObject
    {
        #region public
        
        /// <summary>
        /// 表格最小高度
        /// </summary>
        public double MinHeight
        {
            get => _minHeight;
            set
            {
                if (_minHeight == value)
                {
                    return;
                }

                SetProperty(ref _minHeight, value);
            }
        }

        /// <summary>
        /// 布局配置
        /// </summary>
        public LayoutModel Config
        {
            get => _config;
            set
            {
                // Only assigning a different object notifies, because LayoutModel raises no change
                // events. To change the layout, assign a new tree; editing the current one in
                // place does nothing.
                if (Equals(_config, value))
                {
                    return;
                }

                SetProperty(ref _config, value);
            }
        }

        public double MinWidth
        {
            get => _minWidth;
            set
            {
                if (_minWidth == value)
                {
                    return;
                }

                SetProperty(ref _minWidth, value);
            }
        }


        #endregion

        #region private
        private double _minWidth;
        private LayoutModel _config;
        private double _minHeight;
        #endregion

    }

    public class LayoutModel {
        public string Id { get; set; }
        public List<LayoutModel> Childrens { get; set; } = new List<LayoutModel>();
        public System.Windows.Controls.Dock Dock { get; set; }
        /// <summary>
        /// Used as a star weight among siblings. Ratios 1 and 3 give the first slot a quarter of
        /// the free space.
        /// </summary>
        public double Ratio { get; set; }
    }
}
