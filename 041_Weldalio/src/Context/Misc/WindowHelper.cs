/*
 * Forwards window tasks to the SDK WindowHelpers. These cover closing a scheme head window,
 * finding the nearest logical parent of a given type, saving an element or bitmap to a file, and
 * setting a parent window's result.
 */
using Weldalio.Util;
using System.Windows;
using System.Windows.Media.Imaging;
using SdkWindowHelpers = Weldalio.Sdk.Util.WindowHelpers;

namespace Weldalio.Context.Misc
{
    internal class WindowHelper : Singleton<WindowHelper>, IWindowHelper
    {
        public void CloseSchemeHeadWindow(DependencyObject @object)
        {
            SdkWindowHelpers.CloseSchemeHeadWindow(@object);
        }

        /// <summary>
        /// TParentType is limited to reference types, and child goes unchanged to the SDK lookup.
        /// </summary>
        public TParentType GetNearestLogicalParentWithType<TParentType>(DependencyObject child) where TParentType : class
        {
            return SdkWindowHelpers.GetNearestLogicalParentWithType<TParentType>(child);
        }

        /// <summary>
        /// fileName and the element to capture are passed straight through, and the SDK writes the
        /// file.
        /// </summary>
        public void PrintScreen(string fileName, FrameworkElement mainGrid)
        {
            SdkWindowHelpers.PrintScreen(fileName, mainGrid);
        }

        public void SaveImageFile(string fileName, BitmapSource source)
        {
            SdkWindowHelpers.SaveImageFile(fileName, source);
        }

        /// <summary>
        /// A child object is passed in place of a window, and the SDK receives result together with
        /// that child.
        /// </summary>
        public void SetParentWindowResult(DependencyObject childDependencyObject, bool result)
        {
            SdkWindowHelpers.SetParentWindowResult(childDependencyObject, result);
        }
    }
}
