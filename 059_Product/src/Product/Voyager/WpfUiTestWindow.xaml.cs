/*
 * A test window that builds an element tree from the application's main window through
 * UiTestService. It flattens the tree into display rows, numbers the non-header rows from 1, and
 * shows both the numbered text and a JSON form of the tree. The user types a number into txtIndex.
 * The highlight and execute buttons check that number against the indexed list and map it back to
 * an element, so a tree must be fetched before either button does anything. The highlight token is
 * kept in a field so that closing the window can clear it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager
{
    /// <summary>
    /// WPF UI测试窗口
    /// </summary>
    public partial class WpfUiTestWindow : Window
    {
        /// <summary>
        /// 存储展示项列表（用于UI显示）
        /// </summary>
        private List<DisplayItem>? _displayItems;

        /// <summary>
        /// 存储原始元素列表（用于操作）
        /// </summary>
        private List<VisualElementInfo>? _indexedElements;

        /// <summary>
        /// 当前高亮token
        /// </summary>
        private object? _currentHighlightToken;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mainWindow">主窗口</param>
        public WpfUiTestWindow(Window mainWindow)
        {
            // Null is rejected before InitializeComponent runs, so the XAML is never loaded for an
            // invalid call.
            if (mainWindow == null)
            {
                throw new ArgumentNullException(nameof(mainWindow));
            }

            InitializeComponent();
        }

        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 获取可视树按钮点击事件
        /// </summary>
        private void BtnGetVisualTree_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 清空旧数据
                lstElements.Text = string.Empty;
                // Both text boxes are cleared first, so if a step below throws, the error box
                // appears over empty output instead of the previous tree's text.
                lstElementsJson.Text = string.Empty;

                // 获取真实的主窗口（Application.Current.MainWindow）
                UiElementTree tree = UiTestService.BuildElementTree(Application.Current.MainWindow);

                // 扁平化树结构，生成展示列表和索引列表
                _displayItems = UiTestService.FlattenTree(tree);

                // 为VisualElementInfo分配索引（只有非分组项才有索引）
                int index = 1;
                // Numbers run from 1 over non-header rows only: rows [header, button, text box,
                // header, check box] give 1, 2 and 3 to the button, text box and check box.
                foreach (var item in _displayItems)
                {
                    if (!item.IsGroupHeader && item.ElementInfo != null)                    
                        item.ElementInfo.Index = index++;                    
                }

                // 创建纯元素索引列表（用于高亮和操作）
                _indexedElements = _displayItems
                    .Where(item => !item.IsGroupHeader && item.ElementInfo != null)
                    .Select(item => item.ElementInfo!)
                    .ToList();

                // 显示带编号的元素列表（包含分组头）
                string displayText = string.Join(Environment.NewLine,
                    _displayItems.Select(item => item.DisplayText));
                // Header rows appear in the text but not in _indexedElements, which keeps the same
                // order; a typed number n therefore maps to _indexedElements[n - 1].
                lstElements.Text = displayText;

                // 序列化可视树为JSON并显示
                string jsonTree = UiTestService.SerializeTreeToJson(tree);
                // The JSON view is serialized from the tree itself, not from the flattened rows.
                lstElementsJson.Text = jsonTree;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"❌ 获取元素失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 高亮显示按钮点击事件
        /// </summary>
        private void BtnHighlight_Click(object sender, RoutedEventArgs e)
        {
            // 验证输入
            if (_indexedElements == null || !int.TryParse(txtIndex.Text, out int index) ||
                index < 1 || index > _indexedElements.Count)
            {
                // This refuses input when no tree has been loaded, when the text is not a number,
                // or when the number is outside 1..Count; with 3 indexed elements, 0 and 4 are
                // refused.
                MessageBox.Show("请输入有效的元素编号！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 获取元素并高亮
            var element = _indexedElements[index - 1].Element;
            // The returned token is kept so that OnClosed can pass it to ClearHighlight.
            _currentHighlightToken = UiTestService.HighlightElement(element);
        }

        /// <summary>
        /// 执行操作按钮点击事件
        /// </summary>
        private void BtnExecute_Click(object sender, RoutedEventArgs e)
        {
            // 验证输入
            if (_indexedElements == null || !int.TryParse(txtIndex.Text, out int index) ||
                index < 1 || index > _indexedElements.Count)
            {
                MessageBox.Show("请输入有效的元素编号！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 获取元素并执行操作
            var element = _indexedElements[index - 1].Element;
            var result = UiTestService.ExecuteElementAction(element);

            // Success is judged only by whether the returned message starts with "已"; any other
            // message is shown as an error.
            if (result.StartsWith("已"))
            {
                MessageBox.Show($"✅ {result}", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show($"❌ {result}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 窗口关闭时清理资源
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 如果有正在显示的高亮，强制清理它
            if (_currentHighlightToken != null)
            {
                UiTestService.ClearHighlight(_currentHighlightToken);
                _currentHighlightToken = null;
            }

            base.OnClosed(e);
        }
    }
}
