/*
 * Provides the shared base for horizontal business lines drawn on a chart canvas. Each line is
 * bound to a BusLineBaseManager and carries drawing, moving and selected flags, which the
 * controller reads to decide which line a mouse event acts on. Placing, moving, showing and
 * hit-testing are left to subclasses through the abstract members. The class also builds the WPF
 * parts a subclass puts together: a dashed line, a bordered text box and a small icon read from an
 * embedded resource.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Weldalio.DataVisualization.Component
{
    public abstract class BusBaseLine
    {
        /// <summary>
        /// The manager is fixed at construction, and IsMoving and callers such as the controller
        /// reach the manager's move permission and context menu through it.
        /// </summary>
        public BusBaseLine(BusLineBaseManager linkManager)
        {
            this.LinkManager = linkManager;
        }

        public BusLineBaseManager LinkManager { get; }

        /// <summary>
        /// 画线类型
        /// </summary>
        public abstract BusLineType lineType { get; }
        /// <summary>
        /// 是否正在画线
        /// </summary>
        public bool IsDrawing { get; set; }
        /// <summary>
        /// Line 横线
        /// </summary>
        public Line line { get; set; }

        private bool _IsMoving;
        /// <summary>
        /// true 移动 
        /// </summary>
        public bool IsMoving
        {
            // Reads true only when the flag is set and the manager allows moving, so setting true
            // on a line whose manager forbids moving still reads false.
            get { return this.LinkManager.IsAllowMove && this._IsMoving; }
            set { _IsMoving = value; }
        }

        /// <summary>
        /// true 被选中 
        /// </summary>
        public bool IsSelected { get; set; }

        public Line MakeLine()
        {
            // Builds a 1-pixel line dashed 3 on and 3 off in the L2 theme brush. Hit testing is
            // off, so the line takes no mouse events, and the controller finds hits through
            // GetIsMouseOver instead.
            Line line = new Line();
            line.StrokeThickness = 1.0;
            line.StrokeDashArray = new DoubleCollection() { 3 };
            Brush b = Theme.Brushes[BrushKeys.L2];
            line.Stroke = b;
            line.IsHitTestVisible = false;
            return line;
        }

        public Border MakeMessageBox()
        {
            // Returns a 10-point centred text block inside a 1-pixel border, with both brushes set
            // by theme key; the text starts empty.
            TextBlock text = new TextBlock();
            text.FontSize = 10;
            text.TextAlignment = TextAlignment.Center;
            text.SetForegroundKey(BrushKeys.C2);
            Border border = new Border() { BorderThickness = new Thickness(1) };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.Child = text;
            return border;
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        /// <param name="img_path"></param>
        public Image CreateImgae(string img_path)
        {
            // The image gets its empty bitmap and 14×14 size first, so when the resource is not
            // found the caller still receives a sized image with no picture.
            var image = new Image();
            var bitmap = new BitmapImage();
            image.Source = bitmap;
            image.Width = 14;
            image.Height = 14;
            image.VerticalAlignment = VerticalAlignment.Center;
            // img_path is a manifest resource name in the executing assembly, not a file path.
            Stream iconStream1 = Assembly.GetExecutingAssembly().GetManifestResourceStream(img_path);
            if (iconStream1 == null)
                return image;
            // OnLoad makes EndInit decode the stream before it is disposed.
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = iconStream1;
            bitmap.EndInit();
            iconStream1.Dispose();
            iconStream1.Close();
            return image;
        }

        public abstract void AddToCanvas(Canvas canvas);
        public abstract void RemoveFromCanvas(Canvas canvas);
        public abstract void MoveLine(Rect plotArea, double value, double mouseY);
        public abstract void ShowLine(bool isSimple, Rect plotArea, double mouseY);
        public abstract void SetLineVisibility(Visibility visibility);
        public abstract bool GetIsMouseOver(Point point, out bool isMouseOnMsgBorder);
        public virtual void OperateData(DataOperateTypes operateType) { }
    }
}
