/*
 * Shows a popup with tip text and, optionally, an arrow tip drawn as a small triangle above the
 * box. The constructor makes the popup its own DataContext so XAML bindings can read TipText,
 * which raises PropertyChanged. SetTrianglePathData sets where the triangle sits horizontally.
 * UpdatePosition asks the base Popup to recompute its placement. Clicking the close icon closes
 * the popup and then raises CloseBtn_Click.
 */
using Weldalio.UI.Controls;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DrawLineTool.UIControl
{
    public partial class RectWithArrowTipPopup : Popup, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _tipText;
        public string TipText
        {
            set
            {
                _tipText = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("TipText"));
                }
            }
            get
            {
                return _tipText;
            }
        }

        public event Action CloseBtn_Click;

        /// <summary>
        /// When showTriangle is true the rectangle's border thickness is set to zero; otherwise the
        /// triangle is only Hidden, so it still takes up its layout space.
        /// </summary>
        public RectWithArrowTipPopup(string text, bool showTriangle)
        {
            InitializeComponent();
            this.DataContext = this;
            this.TipText = text;

            if (showTriangle)
            {
                RectangleBorder.BorderThickness = new Thickness(0);
            }
            else
            {
                TrianglePath.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds a closed, filled triangle 10 wide and 6 high with its apex at startX + 5 on y =
        /// 0; for startX = 20 the points are (20,6), (25,0) and (30,6).
        /// </summary>
        public void SetTrianglePathData(double startX)
        {
            StreamGeometry pathGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = pathGeometry.Open())
            {
                streamGeometryContext.BeginFigure(new Point(startX, 6), true, true);
                streamGeometryContext.LineTo(new Point(startX + 5, 0), true, true);
                streamGeometryContext.LineTo(new Point(startX + 10, 6), true, true);
                streamGeometryContext.Close();
            }
            TrianglePath.Data = pathGeometry;
        }

        private void CloseIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //GDK点击关闭按钮事件
            IsOpen = false;
            // IsOpen is cleared before subscribers are told, so a handler sees the popup already
            // closed.
            if (CloseBtn_Click!=null)
            {
                CloseBtn_Click();
            }
        }

        //在父窗口移动时,popup不会跟着移动.暂时未找到更合适的解决方法
        public void UpdatePosition()
        {
            try
            {
                if (IsOpen)
                {
                    // Looks up Popup's non-public instance UpdatePosition by reflection. If it
                    // isn't found, GetMethod returns null, and the exception from the invoke is
                    // swallowed like any other, so the call then does nothing.
                    MethodInfo method = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);

                    if (IsOpen)
                    {
                        method.Invoke(this, null);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
