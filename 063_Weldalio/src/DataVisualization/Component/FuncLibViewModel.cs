/*
 * Holds one node of a function-library tree: a folder or a function, with its display texts and
 * its expand and select state, all raised to the view through PropertyChanged. Nodes link upward
 * through Parent and downward through ChildItems. The view's mouse handler drives two actions. A
 * double-click calls one static insert handler, shared by every node and set beforehand through
 * SetInsertFuncToEdtiorHandler. A single click on a folder row flips its expansion. A double-click
 * from a Border also closes the nearest enclosing WeldalioWindow before the insert runs.
 */
using Weldalio.Sdk;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 函数使用树节点类型实体
    /// </summary>
    public class FuncLibViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one handler serves every node; whatever was set last through
        /// SetInsertFuncToEdtiorHandler receives the node that was double-clicked.
        /// </summary>
        private static Action<FuncLibViewModel> _insertFuncToEditorHandler;

        /// <summary>
        /// Created on first read of ChildItems rather than here, so nodes that never get children
        /// allocate no collection.
        /// </summary>
        private ObservableCollection<FuncLibViewModel> _childItems;

        private string _funcName;
        private string _displayName;
        private bool _isFolder;
        private string _description;
        private bool _selected;
        private bool _currentIsExpanded;
        /// <summary>
        /// Fields are written directly. Description goes through its property, but no handler can
        /// be subscribed while the constructor runs, so no notice reaches anyone.
        /// </summary>
        public FuncLibViewModel(string funcName, bool isFolder, FuncLibViewModel parent, string displayName, string description)
        {
            _funcName = funcName;
            _isFolder = isFolder;
            Parent = parent;
            _displayName = displayName;
            Description = description;
        }
        /// <summary>
        /// As above; isShowPopTeach says whether the node shows the function's teaching pop-up (the editor's
        /// IsShowTradeFunctionTips setting).
        /// </summary>
        public FuncLibViewModel(string funcName, bool isFolder, FuncLibViewModel parent, string displayName, string description, bool isShowPopTeach)
            : this(funcName, isFolder, parent, displayName, description)
        {
            IsShowPopTeach = isShowPopTeach;
        }

        public bool IsShowPopTeach { get; set; }

        /// <summary>
        /// Leaves every field at its default: null names and texts, false flags, and no children
        /// until ChildItems is first read.
        /// </summary>
        public FuncLibViewModel()
        {
            Parent = null;
        }
        /// <summary>
        /// 父节点
        /// </summary>
        public FuncLibViewModel Parent { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public ObservableCollection<FuncLibViewModel> ChildItems
        {
            get
            {
                // Reading ChildItems never returns null. If the setter stores null, the next read
                // puts a new empty collection in its place without raising a notice.
                if (this._childItems == null)
                {
                    this._childItems = new ObservableCollection<FuncLibViewModel>();
                }
                return this._childItems;
            }
            set
            {
                OnPropertyChanged(value, ref this._childItems);
            }
        }
        /// <summary>
        /// 函数名
        /// </summary>
        public string FuncName
        {
            get { return this._funcName; }
            set
            {
                OnPropertyChanged(value, ref this._funcName);
            }
        }
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get { return this._displayName; }
            set
            {
                OnPropertyChanged(value, ref this._displayName);
            }
        }
        /// <summary>
        /// 是否是文件夹
        /// </summary>
        public bool IsFolder
        {
            get { return this._isFolder; }
            set
            {
                OnPropertyChanged(value, ref this._isFolder);
            }
        }
        /// <summary>
        /// 函数描述
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set
            {
                OnPropertyChanged(value, ref this._description);
            }
        }
        /// <summary>
        /// 选中节点
        /// </summary>
        public bool Selected
        {
            get { return this._selected; }
            set
            {
                OnPropertyChanged(value, ref this._selected);
            }
        }
        /// <summary>
        /// 标记节点是否展开
        /// </summary>
        public bool CurrentIsExpanded
        {
            get { return this._currentIsExpanded; }
            set
            {
                OnPropertyChanged(value, ref this._currentIsExpanded);
            }
        }

        /// <summary>
        /// The folder is marked as new to the user (016's function list clears it once the trade
        /// functions' folder is opened).
        /// </summary>
        public bool IsShowNewSymbol
        {
            get { return this._isShowNewSymbol; }
            set
            {
                OnPropertyChanged(value, ref this._isShowNewSymbol);
            }
        }
        private bool _isShowNewSymbol;

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Writes and notifies only when object.Equals sees a difference, so setting a property to
        /// its current value is silent. propertyName comes from CallerMemberName, so each setter
        /// reports its own property name.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (!object.Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }
        #endregion

        /// <summary>
        /// Replaces the handler for all nodes at once. Passing null leaves double-clicks doing
        /// nothing beyond the window close.
        /// </summary>
        public static void SetInsertFuncToEdtiorHandler(Action<FuncLibViewModel> insertFuncToEditorHandler)
        {
            _insertFuncToEditorHandler = insertFuncToEditorHandler;
        }

        /// <summary>
        /// 鼠标双击某个函数节点事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void InsertFunctionRightListBoxItemPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // On a double-click from the Border, the nearest enclosing WeldalioWindow is closed
            // first. The insert handler runs for any sender, even when no window was found.
            if(e.ClickCount == 2)
            {
                // 点击treeviewyitem函数全名称TextBlock事件
                if (sender is Border border)
                {
                    // The upward search for a WeldalioWindow starts at the clicked Border itself.
                    var owner_window = sender as DependencyObject;
                    var parent_window = Helpers.get_nearest_parent_with_type<Weldalio.UI.Controls.WeldalioWindow>(owner_window);
                    if (parent_window != null)
                    {
                        parent_window.Close();
                    }
                }
                // The insert runs for folder nodes too, since nothing here checks IsFolder, and it
                // is skipped silently while no handler is set.
                _insertFuncToEditorHandler?.Invoke(this);
            }
            else if(e.ClickCount == 1)
            {
                // WPF reports the first press of a double-click with ClickCount 1, so a
                // double-click on a folder's Grid flips its expansion before the ClickCount 2
                // branch runs.
                if(sender is Grid grid)
                {
                    // The node toggled is the Grid's DataContext, which need not be the node whose
                    // handler was wired.
                    if(((FrameworkElement)sender).DataContext is FuncLibViewModel funcView)
                    {
                        // 当目录文件夹的时候 单击的事件判断 单击文件文件夹
                        if (!(e.Source is Weldalio.UI.Controls.WeldalioToggleButton))
                        {
                            // Function leaves ignore a single click; only folders flip
                            // CurrentIsExpanded, and clicks whose source is the
                            // WeldalioToggleButton are left to that button.
                            if(funcView.IsFolder)
                            {
                               funcView.CurrentIsExpanded = !funcView.CurrentIsExpanded;
                            }
                        }
                    }
                }
            }
        }
    }
}
