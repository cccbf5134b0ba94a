/*
 * Window and visual utilities: set a result on the window that holds a child object, capture a
 * FrameworkElement to a file, save a BitmapSource as an image file, close a scheme window, and
 * walk up the logical tree to the nearest parent of a given type. The class constraint on that
 * lookup lets it return null.
 */
using System.Windows;

namespace Weldalio.Context.Misc
{
    public interface IWindowHelper : IWeldalioInterface
    {
        /// <summary>
        /// 设置父类窗口结果
        /// </summary>
        void SetParentWindowResult(DependencyObject childDependencyObject, bool result);


        /// <summary>
        /// 窗口截屏
        /// </summary>
        void PrintScreen(string fileName, FrameworkElement mainGrid);


        /// <summary>
        /// 保存成图片，添加文件头
        /// </summary>
        void SaveImageFile(string fileName, System.Windows.Media.Imaging.BitmapSource source);

        /// <summary>
        /// 关闭scheme窗口
        /// </summary>
        void CloseSchemeHeadWindow(DependencyObject @object);

        /// <summary>
        /// 获取目标类型的逻辑父物体
        /// </summary>
        TParentType GetNearestLogicalParentWithType<TParentType>(DependencyObject child) where TParentType : class;
    }
}
