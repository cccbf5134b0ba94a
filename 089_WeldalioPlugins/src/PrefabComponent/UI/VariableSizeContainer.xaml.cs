/*
 * Builds a resizable grid of content cells from a LayoutModel tree and reports the user's resized
 * layout back as a new tree. When Config changes, the old size watchers are detached and the grid
 * is rebuilt. InitGird wraps the root config in a one-item list. DivideToMultiTreeChilds then
 * walks the tree depth first, AddRecursiveChild gives each node a star row or column with a
 * splitter between siblings, and each leaf is recorded in _childs. ResetContent fills those leaves
 * by index. A splitter drag changes a row or column size, which LayoutOnSizeChanged collapses into
 * one LayoutChanged call carrying a tree read back from actual sizes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using Weldalio.UI.Controls;
using Weldalio.Common;
using PrefabComponent.Base;
using PrefabComponent.Model;


namespace PrefabComponent.UI {
    /// <summary>
    /// 可变size的容器，基于grid。
    /// </summary>
    public partial class VariableSizeContainer : BasePrefab
    {
        /// <summary>
        /// Outer layouter set as Content; its grid holds a single slot for the root config.
        /// </summary>
        private RecursiveLayouter _mainContent;
        /// <summary>
        /// Leaf layouters in depth-first order; ResetContent and GetCellCount rely on this order.
        /// </summary>
        private List<RecursiveLayouter> _childs;
        /// <summary>
        /// One removal action per watched row or column, so a rebuild can detach every size handler
        /// the last build attached.
        /// </summary>
        private readonly List<System.Action> _sizeChangedRemovals = new List<System.Action>();


        #region public

        public VariableSizeContainer() {
            this.InitializeComponent();

            _childs = new List<RecursiveLayouter>();

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// 更新各区域的内容。
        /// </summary>
        public bool ResetContent<T>(List<T> elements) where T : UIElement {
            // All or nothing: the element count must equal the leaf count, otherwise no cell
            // changes. For a tree with leaves A1, A2 and B, elements[0] goes to A1 and elements[2]
            // goes to B.
            if (_childs == null || elements == null || _childs.Count != elements.Count) {
                return false;
            }

            for (int i = 0; i < _childs.Count; i++) {
                _childs[i].SetContent(elements[i]);
            }
            return true;
        }

        /// <summary>
        /// 获取区域中的子单元的数量
        /// </summary>
        public int GetCellCount() {
            return _childs.Count;
        }


        /// <summary>
        /// 可变size的容器的配置依赖属性
        /// </summary>
        public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register(
            nameof(Config), typeof(LayoutModel), typeof(VariableSizeContainer), new PropertyMetadata(null, OnConfigChanged));
        private static void OnConfigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as VariableSizeContainer).OnConfigChanged(e.NewValue as LayoutModel);
        }


        /// <summary>
        /// UIElement集合依赖属性。
        /// </summary>
        public static readonly DependencyProperty ContentsProperty = DependencyProperty.Register(
           nameof(Contents), typeof(List<UIElement>), typeof(VariableSizeContainer), new PropertyMetadata(null, OnContentsChanged));
        private static void OnContentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as VariableSizeContainer).OnContentsChanged(e.NewValue as List<UIElement>);
        }

        /// <summary>
        /// 可变size的容器的配置
        /// </summary>
        public LayoutModel Config {
            get => (LayoutModel)GetValue(ConfigProperty);
            set => SetValue(ConfigProperty, value);
        }

        /// <summary>
        /// UIElement集合
        /// </summary>
        public List<RecursiveLayouter> Contents {
            // The stored value is a List<UIElement>. Reading filters it to RecursiveLayouter
            // instances and returns a new list each time, so adding to the returned list changes
            // nothing.
            get => (GetValue(ContentsProperty) as List<UIElement>)?.OfType<RecursiveLayouter>().ToList();
            set => SetValue(ContentsProperty, value?.Cast<UIElement>().ToList());
        }


        #endregion


        #region private

        private void InitGird(LayoutModel gridConfig) {
            if (gridConfig == null) {
                return;
            }
            // Clears the leaves and the old grid before building, so a previous layout's cells do
            // not linger in _childs or the visual tree.
            _childs.Clear();
            _mainContent?.ActualGrid?.Children.Clear();
            _mainContent = new RecursiveLayouter();
            // The root is treated as a single sibling, so it fills the outer grid with no
            // splitter, and its own Dock only picks row or column.
            DivideToMultiTreeChilds(_mainContent, new List<LayoutModel>() { gridConfig });
            this.Content = _mainContent;
        }


        /// <summary>
        /// 添加子元素。
        /// </summary>
        public RecursiveLayouter AddRecursiveChild(RecursiveLayouter layouter, Dock dock_position, bool isLast, GridLength part1_length,double minWidth=50,double minHeight=50) {
            RecursiveLayouter new_child = new RecursiveLayouter { MinWidth = minWidth, MinHeight = minHeight };

            // Top and Bottom both append a row after the existing ones, and Left and Right both
            // append a column. Dock therefore chooses the axis, not the side.
            switch (dock_position) {
                case Dock.Bottom:
                case Dock.Top: {

                        var row = new RowDefinition { Height = part1_length, MinHeight = minHeight };
                        layouter.ActualGrid.RowDefinitions.Add(row);

                        System.ComponentModel.DependencyPropertyDescriptor dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(RowDefinition.HeightProperty, typeof(RowDefinition));
                        if (dpd != null)
                        {
                            // Watching Height is how a splitter drag is noticed. The matching
                            // removal is stored so OnConfigChanged can detach it.
                            dpd.AddValueChanged(row, LayoutOnSizeChanged);
                            _sizeChangedRemovals.Add(() => dpd.RemoveValueChanged(row, LayoutOnSizeChanged));
                        }

                        layouter.ActualGrid.Children.Add(new_child);

                        Grid.SetRow(new_child, layouter.ActualGrid.RowDefinitions.Count - 1);
                        // Siblings are separated by an Auto row holding a 1-pixel splitter drawn
                        // over the cells, and the last sibling gets none. Three siblings give the
                        // rows cell, splitter, cell, splitter, cell.
                        if (!isLast) {
                            var gridSpliiter = new GridSplitter() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center };
                            layouter.ActualGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            layouter.ActualGrid.Children.Add(gridSpliiter);
                            Grid.SetRow(gridSpliiter, layouter.ActualGrid.RowDefinitions.Count - 1);
                            gridSpliiter.Height = 1;
                            Panel.SetZIndex(gridSpliiter, 100);
                        }


                        break;
                    }
                case Dock.Left:
                case Dock.Right: {

                        var col = new ColumnDefinition { Width = part1_length, MinWidth = minWidth };

                        System.ComponentModel.DependencyPropertyDescriptor dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ColumnDefinition.WidthProperty, typeof(ColumnDefinition));

                        if (dpd != null)
                        {
                            dpd.AddValueChanged(col, LayoutOnSizeChanged);
                            _sizeChangedRemovals.Add(() => dpd.RemoveValueChanged(col, LayoutOnSizeChanged));
                        }

                        layouter.ActualGrid.ColumnDefinitions.Add(col);

                        layouter.ActualGrid.Children.Add(new_child);
                        Grid.SetColumn(new_child, layouter.ActualGrid.ColumnDefinitions.Count - 1);

                        if (!isLast) {
                            var gridSpliiter = new GridSplitter() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Stretch };
                            layouter.ActualGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            layouter.ActualGrid.Children.Add(gridSpliiter);
                            Grid.SetColumn(gridSpliiter, layouter.ActualGrid.ColumnDefinitions.Count - 1);
                            gridSpliiter.Width = 1;
                            Panel.SetZIndex(gridSpliiter, 100);
                        }

                        break;
                    }
                default:
                    break;

            }

            this.BorderThickness = new Thickness(0);

            return new_child;
        }
        public void DivideToMultiTreeChilds(RecursiveLayouter layouter, List<LayoutModel> gridConfigs) {
            if (gridConfigs == null || gridConfigs.Count <= 0) {
                // A node with no children becomes a content cell.
                _childs.Add(layouter);
                return;
            }

            for (int i = 0; i < gridConfigs.Count; i++) {

                // Each Ratio becomes a star size, so sibling ratios 1 and 3 split the free space
                // one quarter to three quarters. No minimum is passed, so each cell keeps the
                // default of 50.
                var newBlock = AddRecursiveChild(layouter, gridConfigs[i].Dock, (i == gridConfigs.Count - 1), new GridLength(gridConfigs[i].Ratio, GridUnitType.Star));
                DivideToMultiTreeChilds(newBlock, gridConfigs[i].Childrens);

            }
        }
                
        private System.Windows.Threading.DispatcherOperation operation { get; set; }
        private void LayoutOnSizeChanged(object sender, System.EventArgs e)
        {
            // Aborting a still-pending call and queueing a new one collapses a burst of size
            // changes, such as one drag moving two definitions, into a single report.
            if (operation != null && operation.Status == System.Windows.Threading.DispatcherOperationStatus.Pending)
                operation.Abort();

            operation = this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var config = GetLayoutModel();
                (DataContext as ViewModel.VariableSizeContainerViewModel)?.LayoutChanged?.Invoke(config);
            }));
        }

        private LayoutModel GetLayoutModel()
        {
            List<LayoutModel> layoutDatas = new List<LayoutModel>();
            ConvertLayouterToConfig(this._mainContent, layoutDatas);

            // The outer grid holds only the root slot, so the first entry is the root. An empty
            // result yields a blank LayoutModel.
            return layoutDatas.FirstOrDefault() ?? new LayoutModel();
        }

        private void ConvertLayouterToConfig(RecursiveLayouter layouter, List<LayoutModel> layoutModel)
        {
            // A grid is read as rows if it has any row definitions, otherwise as columns. A grid
            // with neither is a leaf and adds nothing.
            if (layouter.ActualGrid.RowDefinitions.Count > 0)
            {
                foreach (var item in layouter.ActualGrid.Children)
                {
                    if (item is GridSplitter)
                    {
                        continue;
                    }

                    if (!(item is RecursiveLayouter child))
                        continue;

                    // Ratio is the cell's actual pixel height. This works as a star weight because
                    // only proportions matter: heights 100 and 300 restore the same 1:3 split.
                    // Bottom comes back as Top, and Id is not carried over.
                    LayoutModel layoutData = new LayoutModel() { Childrens = new System.Collections.Generic.List<LayoutModel>(), Ratio = child.ActualHeight, Dock = Dock.Top };
                    ConvertLayouterToConfig(child, layoutData.Childrens);
                    layoutModel.Add(layoutData);
                }
            }
            else if (layouter.ActualGrid.ColumnDefinitions.Count > 0)
            {
                foreach (var item in layouter.ActualGrid.Children)
                {
                    if (item is GridSplitter)
                    {
                        continue;
                    }
                   
                    if (!(item is RecursiveLayouter child))
                        continue;

                    // Same as the row case but with widths, and Right comes back as Left.
                    LayoutModel layoutData = new LayoutModel() { Childrens = new System.Collections.Generic.List<LayoutModel>(), Ratio = child.ActualWidth, Dock = Dock.Left };
                    ConvertLayouterToConfig(child, layoutData.Childrens);
                    layoutModel.Add(layoutData);
                }
            }
            else
            {
                return;
            }



        }



        private void OnConfigChanged(LayoutModel layoutConfig)
        {
            // Detaches every size handler the previous build attached before that grid is
            // discarded, then empties the list so the next build starts fresh.
            foreach (var removeHandler in _sizeChangedRemovals)
            {
                removeHandler();
            }
            _sizeChangedRemovals.Clear();
            _mainContent?.ActualGrid.Children.Clear();
            // A null config still detaches the handlers and empties the grid, but InitGird then
            // returns without building anything.
            InitGird(layoutConfig);

        }

        private void OnContentsChanged(List<UIElement> newValue)
        {
            // The bool result is ignored, so a list whose count differs from the leaf count leaves
            // every cell unchanged.
            ResetContent(newValue);
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetupBindings(e.NewValue);
        }

        private void SetupBindings(object newDataContext)
        {
            // Binds Config to the new view model's Model.Config, so a SetConfig call on that view
            // model reaches OnConfigChanged.
            SetBinding(ConfigProperty, nameof(ViewModel.VariableSizeContainerViewModel.Model) + "." +nameof(VariableSizeContainerModel.Config), newDataContext, BindingMode.Default);
        }
        #endregion

    }


}
