/*
 * Lays out tape-analysis charts as a grid whose row and column counts follow the control's size.
 * The widget has no data feed of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;


namespace Weldalio.Widgets
{
    public partial class panmian_analysis_Widget:Widget
    {
        private const int maxHeight = 300;
        private const int minHeight = 180;
        private const double width_height_ratio = 1.6;
        private const int max_col_count = 3;
        private const int max_row_count = 2;
        private const int default_min_width = 230;

        /// <summary>
        /// The sender must implement IDataAnalysisConfigurable, because its Charts count caps the
        /// columns and its Resize receives the result. Example: width 1000, height 540 and 4 charts
        /// give 3 rows (540/180) and a cell width of 288 (180×1.6). That allows int(1000/288×3)=10
        /// cells, capped to 4. Columns are 4/3 rounded up to 2. Since 2×3=6 exceeds 4, the excess
        /// of 2 removes 2/2=1 row, giving Resize(2, 2).
        /// </summary>
        private void Widget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var cfg = sender as IDataAnalysisConfigurable;
            
            double uc_width = e.NewSize.Width;
            double uc_height = e.NewSize.Height;

            int rowCount = (int)uc_height / minHeight;
            if (rowCount == 0)
            {
                rowCount = 1;
            }

            // This is the target cell width: row height times 1.6, never below 230 pixels.
            double widthHeightRatio = uc_height / rowCount * width_height_ratio;
            if (widthHeightRatio < default_min_width)
            {
                widthHeightRatio = default_min_width;
            }

            int total_col_couunt = (int)(uc_width / widthHeightRatio * rowCount);
            total_col_couunt = Math.Min(total_col_couunt, cfg.Charts.Count);
            if (total_col_couunt == 0)
            {
                total_col_couunt = 1;
            }

            int mod = total_col_couunt % rowCount > 0 ? 1 : 0;
            int col_count = total_col_couunt / rowCount + mod;
            if (col_count == 0)
            {
                col_count = 1;
            }

            // Rows 300 pixels or taller get one extra row and a column count of 6 divided by the
            // new row count. For example, height 350 starts at 1 row, then becomes 2 rows and 3
            // columns.
            if (uc_height/rowCount >= maxHeight)
            {
                rowCount = rowCount + 1;
                col_count = 6/rowCount;
            }

            if (col_count * rowCount > total_col_couunt)
            {
                int sub_num = col_count * rowCount - total_col_couunt;
                // Whole rows are removed only when the empty cells fill at least one complete row
                // of col_count cells.
                for (int i = 0; i < sub_num / col_count; i++)
                {
                    rowCount--;
                }    
            }


            cfg.Resize(col_count, rowCount);
        }
       

        public panmian_analysis_Widget(ViewableModule parent_module) : base(parent_module)
        {
          
                Child = CreateDefaultLayout();

        }
        /// <summary>
        /// Always true; the setter ignores assignments.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {
            }
        }



        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {


        }

        public override void StopDataFeed()
        {

            
        }
    }

}
