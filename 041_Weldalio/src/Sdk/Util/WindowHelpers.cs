/*
 * Acts on windows and visuals from inside a control. The window methods find the WeldalioWindow or
 * InstanceWindow that hosts a given element, then set its dialog result or state, or close it.
 * PrintScreen renders an element to a bitmap, and SaveImageFile asks the user where to store it as
 * PNG or JPEG. GetNearestLogicalParentWithType walks the logical tree upward and is used here to
 * reach the hosting InstanceWindow.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 窗口帮助类
    /// </summary>
    public static class WindowHelpers
    {
        /// <summary>
        /// 设置窗口返回值
        /// </summary>
        /// <param name="childDependencyObject"></param>
        /// <param name="result"></param>
        public static void SetParentWindowResult(DependencyObject childDependencyObject, bool result)
        {
            // Nothing happens when no parent window is found. In WPF, assigning DialogResult on a
            // window opened with ShowDialog also closes it, and throws on a window that was not
            // opened as a dialog.
            WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(childDependencyObject);
            if (parentWindow != null)
            {
                parentWindow.DialogResult = result;
            }

        }
        /// <summary>
        /// 设置父窗口状态
        /// </summary>
        /// <param name="childDependencyObject"></param>
        /// <param name="state"></param>
        internal static void SetParentWindowState(this DependencyObject childDependencyObject, WindowState state)
        {
            WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(childDependencyObject);
            // The state changes only while the window is visible; a hidden or missing window is
            // left as it is.
            if (parentWindow != null && parentWindow.IsVisible)
            {
                parentWindow.WindowState = state;
            }
        }


        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        /// <param name="childDependencyObject"></param>
        internal static void CloseCurrentWindow(this DependencyObject childDependencyObject)
        {
            WeldalioWindow parentWindow = WeldalioWindow.GetParentWindow(childDependencyObject);
            if (parentWindow != null && parentWindow.IsVisible)
            {
                // The owner is activated before this window hides, so focus goes back to the
                // owner. A window without an owner is closed directly.
                if (parentWindow.Owner != null)
                {
                    parentWindow.Owner.Activate();
                    parentWindow.Hide();
                }
                parentWindow.Close();
            }
        }
        /// <summary>
        /// 截屏
        /// </summary>
        /// <param name="filename">保存的本地路径（包含文件名和文件的扩展名）</param>
        /// <param name="mainGrid">主Grid名称，控制截图区域</param>
        public static void PrintScreen(string fileName, FrameworkElement mainGrid)
        {
            // The bitmap size is the element's ActualWidth and ActualHeight truncated to whole
            // pixels, so an element not yet laid out has zero size. The image then goes through
            // SaveImageFile, where the user can change the target path.
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)mainGrid.ActualWidth, (int)mainGrid.ActualHeight, 0, 0, System.Windows.Media.PixelFormats.Default);
            renderTargetBitmap.Render(mainGrid);
            SaveImageFile(fileName, renderTargetBitmap);
        }
        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="filename">图片名称</param>
        /// <param name="source">资源</param>
        public static void SaveImageFile(string fileName, BitmapSource source)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.FileName = fileName;
            sfd.Filter = "Png|*.png|Jpeg|*.jpeg";
            string directory = Path.GetDirectoryName(fileName);
            // fileName only proposes a name and folder. The folder is preselected only when it
            // exists, and the path actually written is whatever the user confirms in the dialog.
            if (Directory.Exists(directory)) sfd.InitialDirectory = directory;
            if ((System.Windows.Forms.DialogResult.OK == sfd.ShowDialog()) && (fileName != String.Empty && fileName != null))
            {
                // The extension is taken literally after the last dot and compared
                // case-sensitively. "a.PNG" and "a.jpg" therefore fall through to the message
                // box, and no file is created for them.
                string fileType = sfd.FileName.Substring(sfd.FileName.LastIndexOf(".") + 1).ToString();
                // For any other extension the stream is null, which using accepts, and the switch
                // shows the message box instead of writing.
                using (FileStream stream = (fileType == "png" || fileType == "jpeg") ? new FileStream(sfd.FileName, FileMode.Create) : null)
                {
                    if (fileType != string.Empty)
                    {
                        switch (fileType)
                        {
                            case "png":
                                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                                pngEncoder.Frames.Add(BitmapFrame.Create(source));
                                pngEncoder.Save(stream);
                                return;
                            case "jpeg":
                                JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
                                jpgEncoder.Frames.Add(BitmapFrame.Create(source));
                                jpgEncoder.Save(stream);
                                return;
                            default:
                                System.Windows.MessageBox.Show("只能存取为：png,jpeg的格式");
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 方案头页面关闭后方案切换面板后关闭
        /// </summary>
        /// <param name="object"></param>
        public static void CloseSchemeHeadWindow(DependencyObject @object)
        {
            // Finds the nearest InstanceWindow above the element and closes the window its
            // FindWindow returns for "list_head_key", if that window is visible.
            var instanceWindow = GetNearestLogicalParentWithType<InstanceWindow>(@object);
            if (instanceWindow != null)
            {
                WeldalioWindow assemWindow = instanceWindow.FindWindow("list_head_key");
                if (assemWindow != null && assemWindow.IsVisible)
                {
                    assemWindow.Close();
                }
            }
        }

        /// <summary>
        /// Recursively climbs the logical tree starting from the child's parent, so the child
        /// itself is never returned. The nearest ancestor of type TParentType wins, and null means
        /// the root was reached without a match.
        /// </summary>
        public static TParentType GetNearestLogicalParentWithType<TParentType>(DependencyObject child)
            where TParentType : class
        {
            DependencyObject parentObject = LogicalTreeHelper.GetParent(child);

            // we’ve reached the end of the tree
            if (parentObject == null)
                return null;

            // 当节点类型是TParentType了，直接返回值
            if (parentObject is TParentType)
            {
                return parentObject as TParentType;
            }

            //否则继续查找父亲
            TParentType parent = GetNearestLogicalParentWithType<TParentType>(parentObject);

            return parent;
        }
    
    }
}
