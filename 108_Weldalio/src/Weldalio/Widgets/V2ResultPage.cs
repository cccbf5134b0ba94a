/*
 * Lays out a result page in nested split cells. The top three quarters divide into an upper strip
 * and a lower area. The upper strip is halved between an analysis chart and a trigger-reason
 * block, and the lower area holds a security grid. The bottom quarter holds a topic-tracking
 * block. Reset picks a layout from the data's state, then passes the data to the child views.
 */
using System;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Util;

namespace Weldalio.Widgets
{
    public class V2ResultPage : UserControl
    {
        RecursiveLayouter grid_root = new RecursiveLayouter();
        RecursiveLayouter grid_1 = new RecursiveLayouter();
        RecursiveLayouter grid_2 = new RecursiveLayouter();
        RecursiveLayouter grid_3 = new RecursiveLayouter();

        private RecommendBlockData Data;
        public GridResultSettable V2Grid;
        private Widget Attention;
        private TriggerReason TriggerReason;
        private TopicTracking TopicTracking;
        private ModuleBlock m2, m3;

        public V2ResultPage()
        {
            grid_root.DivideToChilds(Dock.Top, new GridLength(75, GridUnitType.Star), new GridLength(25, GridUnitType.Star), 0, 0);
            grid_root.ChildCell_0.DivideToChilds(Dock.Top, new GridLength(33.3, GridUnitType.Star), new GridLength(66.7, GridUnitType.Star), 0, 0);
            // Replaces the initially created layouters with the cells produced by the divisions
            // above, so later visibility changes act on the displayed cells.
            grid_1 = grid_root.ChildCell_0.ChildCell_0;
            grid_1.DivideToChilds(Dock.Left, new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Star), 0, 0);
            grid_2 = grid_root.ChildCell_0.ChildCell_1;
            grid_3 = grid_root.ChildCell_1;

            // The analysis widget is given a single analysis slot and no cell border through its
            // IDataAnalysisConfigurable side.
            Attention = ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.DataAnalysis);
            (Attention as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[1];
            (Attention as IDataAnalysisConfigurable).CellBorderThickness = new Thickness(0);
            Attention.SizeChanged += AttentionChart_SizeChanged;
            this.TriggerReason = new TriggerReason();
            this.TopicTracking = new TopicTracking();
            m2 = new ModuleBlock("触发理由", this.TriggerReason);
            m3 = new ModuleBlock("主题追踪", this.TopicTracking);

            grid_3.Child = m3;
            grid_1.ChildCell_0.Child = Attention;
            grid_1.ChildCell_1.Child = m2;

            var v2grid = new OneColSecurityV2Grid(TimeSpan.FromMinutes(10));
            grid_2.Child = v2grid;
            V2Grid = v2grid;

            Content = grid_root;
        }

        private void AttentionChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (sender as IDataAnalysisConfigurable).Resize(1, 1);
        }

        public void Reset(RecommendBlockData data)
        {
            Data = data;
            // Bad data, or data that is not purely from today, keeps only the security grid
            // visible. The chart, trigger and topic cells collapse, and the grid row takes all the
            // height. The method then returns before any child receives the data.
            if (data.IsBad || !data.IsPureToday)
            {
                grid_1.Visibility = Visibility.Collapsed;
                grid_3.Visibility = Visibility.Collapsed;
                grid_root.ChildCell_0.ActualGrid.RowDefinitions[2].Height = new GridLength(100, GridUnitType.Star);
                grid_root.ChildCell_0.ActualGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Star);
                grid_root.ActualGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
                return;
            }
            else
            {
                // Restores the constructor's 25, 33.3 and 66.7 star ratios. Row index 0 holds each
                // split's first cell and index 2 its second, as in the collapse branch.
                grid_root.ActualGrid.RowDefinitions[2].Height = new GridLength(25, GridUnitType.Star);
                grid_root.ChildCell_0.ActualGrid.RowDefinitions[2].Height = new GridLength(66.7, GridUnitType.Star);
                grid_root.ChildCell_0.ActualGrid.RowDefinitions[0].Height = new GridLength(33.3, GridUnitType.Star);
                grid_1.Visibility = grid_3.Visibility = Visibility.Visible;
            }

            // Each view in the visual tree that implements IRecommendBlockDataSettable receives
            // the data. This includes the TriggerReason block, which starts its request on
            // assignment.
            foreach (var item in VirtualTreeHelpers.FindVisualChildren<IRecommendBlockDataSettable>(this))
            {
                item.RecommendBlockData = Data;
            }
            var attentionChart = Attention as IDataAnalysisConfigurable;
            attentionChart.CellMargin = new GridLength(0);
            // Only the first chart gets the block id, and only when it implements
            // IKycBlockSettable.
            if (attentionChart.Charts[0] is IKycBlockSettable chart)
            {
                chart.BlockId = Data.BlockId;
            }
        }
    }
}
