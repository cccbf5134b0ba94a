/*
 * Provides the text-drawing tool for a chart DrawingCanvas. A first press places an empty
 * GraphicsText inside the plot area, and the release opens a TextBox over it for typing. A shared
 * drawline state, held by DrawingCanvas_instance, lets a second press without a matching placement
 * reset the cycle instead of adding another text. Focus loss either closes the box through the
 * canvas or pulls focus back, depending on the canvas's is_can_set_focus flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Class representing the text tool and all its properties.
    /// </summary>
    public class ToolText : ToolRectangleBase
    {
        /// <summary>
        /// The editing box currently on the canvas; CreateTextBox replaces it each time it runs.
        /// </summary>
        private TextBox textBox;
        /// <summary>
        /// The text before editing began, exposed through OldText.
        /// </summary>
        private string oldText;
        private GraphicsText editedGraphicsText;
        /// <summary>
        /// The canvas given to the constructor. The focus handlers use it because they have no
        /// canvas parameter of their own.
        /// </summary>
        private DrawingCanvas drawingCanvas;
        /// <summary>
        /// Constructor fro the ToolText class.
        /// </summary>
        public ToolText(DrawingCanvas drawingCanvas)
        {
            this.drawingCanvas = drawingCanvas;
            // If the cursor resource cannot be loaded, the exception is swallowed and ToolCursor
            // keeps whatever value it already had.
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(Module.Charting.Resource.Text);
                this.ToolCursor = new System.Windows.Input.Cursor(stream);
            }
            catch (Exception)
            {

            }
        }

        public TextBox TextBox
        {
            get { return textBox; }
            set { textBox = value; }
        }

        /// <summary>
        /// Event handler for the canvas OnMouseDown event.
        /// </summary>
        /// <param name="drawingCanvas">DrawingCanvas</param>
        /// <param name="e">MouseButtonEventArgs</param>
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            switch (DrawingCanvas_instance.get_instance()._drawline_state)
            {
                case drawline_state.none:
                    Point point = e.GetPosition(drawingCanvas);

                    this.last_point = point;
                    this.is_move_over_min_limit = ToolObject.move_over_min_limit_state.start_move;
                    // The point is clamped so that a 50×30 placeholder fits inside the plot area.
                    // For example, with a plot from 0 to 500 a press at X 480 moves to 450, and a
                    // press left of the plot moves to Left + 1.
                    Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                    if (point.X < rect.Left)
                    {
                        point.X = rect.Left + 1;
                    }
                    else if (point.X > rect.Right - 50)
                    {
                        point.X = rect.Right - 50;
                    }

                    if (point.Y < rect.Top)
                    {
                        point.Y = rect.Top + 1;
                    }
                    else if (point.Y > rect.Bottom - 30)
                    {
                        point.Y = rect.Bottom - 30;
                    }

                    {
                        DateTime time = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
                        // Year 1 is DateTime.MinValue's year, returned here when the X maps to no
                        // time. In that case X snaps to the chart's real width.
                        if (1 == time.Year)
                        {
                            point.X = drawline_instance.get_instance()._Widget.get_real_width();
                        }
                    }

                    //以下4行代码用来防止鼠标从画图板外按下，到画图板内松开导致的突兀文本
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
                    this.AddNewObject(drawingCanvas,
                        new GraphicsText(string.Empty, point.X, point.Y, point.X + 50, point.Y + 30, DrawingCanvas_instance.get_instance().ObjectColor, drawingCanvas.TextFontSize,
                        drawingCanvas.TextFontFamilyName, drawingCanvas.TextFontStyle, drawingCanvas.TextFontWeight, drawingCanvas.TextFontStretch, 0, 1, true), true);//在这里创建的文本，宽高无任何意义，只有在创建文本框的时候赋值回来才有意义
                    break;
                case drawline_state.add_drawline://防止松开鼠标放文本
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    break;
            }
        }

        /// <summary>
        /// Event handler for the canvas OnMouseUp event.
        /// </summary>
        /// <param name="drawingCanvas">DrawingCanvas</param>
        /// <param name="e">MouseButtonEventArgs</param>
        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // The tool reverts to the pointer after every release, so each text needs the tool to
            // be chosen again.
            drawingCanvas.Tool = ToolType.Pointer;
            drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
            drawingCanvas.ReleaseMouseCapture();

            // check if there are any objects in DrawingCanvas
            if (drawingCanvas.Count > 0)
            {
                // create a TextBox
                drawingCanvas[drawingCanvas.Count - 1].Normalize();

                // This assumes the most recently added object is the text placed by OnMouseDown.
                // Any other object type gets no box.
                GraphicsText graphicsText = drawingCanvas[drawingCanvas.Count - 1] as GraphicsText;
                if (graphicsText != null)
                {
                    CreateTextBox(graphicsText, drawingCanvas);
                }
            }
        }

        /// <summary>
        /// Creates a TextBox for enebling the user to write text.
        /// </summary>
        /// <param name="graphicsText">GraphicsText class</param>
        /// <param name="drawingCanvas">DrawingCanvas class</param>
        public void CreateTextBox(GraphicsText graphicsText, DrawingCanvas drawingCanvas)
        {
            // create TextBox for text input
            graphicsText.IsSelected = false;
            oldText = graphicsText.Text;
            editedGraphicsText = graphicsText;
            textBox = new System.Windows.Controls.TextBox();

            double width = graphicsText.Rectangle.Width;
            if (width < 30)
            {
                width = 30;
            }
            double height = graphicsText.Rectangle.Height;
            if (height < 20)
            {
                height = 20;
            }

            textBox.MinWidth = width;
            textBox.MinHeight = height;
            var plot_area = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            double max_width = plot_area.Right - graphicsText.Rectangle.Left - 5.0;//距离图表右边5像素
            textBox.MaxWidth = max_width;
            double max_height = plot_area.Bottom - graphicsText.Rectangle.Top - 5.0;
            textBox.MaxHeight = max_height;

            textBox.FontSize = graphicsText.TextFontSize;
            textBox.FontStretch = graphicsText.TextFontStretch;
            textBox.FontStyle = graphicsText.TextFontStyle;
            textBox.FontWeight = graphicsText.TextFontWeight;
            textBox.Text = graphicsText.Text;
            textBox.Foreground = System.Windows.Media.Brushes.White;
            textBox.AcceptsReturn = true;
            textBox.TextWrapping = System.Windows.TextWrapping.Wrap;

            // add TextBox to DrawingCanvas
            drawingCanvas.Children.Add(textBox);
            System.Windows.Controls.Canvas.SetLeft(textBox, graphicsText.Rectangle.Left);
            System.Windows.Controls.Canvas.SetTop(textBox, graphicsText.Rectangle.Top);

            // set focus to TextBox
            textBox.Focus();
            textBox.LostFocus += new System.Windows.RoutedEventHandler(textBox_LostFocus);
            textBox.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(textBox_LostKeyboardFocus);
            textBox.Loaded += new System.Windows.RoutedEventHandler(textBox_Loaded);

            // Double-clicks inside the box are marked handled so they do not reach handlers
            // further along the route.
            textBox.PreviewMouseDoubleClick += delegate(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;
            };
        }

        /// <summary>
        /// Re-applies the box's current position and size once it has loaded. It returns early when
        /// no box exists.
        /// </summary>
        void textBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (textBox == null)
                return;

            Canvas.SetLeft(textBox, Canvas.GetLeft(textBox));
            Canvas.SetTop(textBox, Canvas.GetTop(textBox));
            textBox.Width = textBox.Width;
            textBox.Height = textBox.Height;
        }

        /// <summary>
        /// Event handler for LostFocus evetn which removes TextBox.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (drawingCanvas.is_can_set_focus)
            {
                drawingCanvas.HideTextbox(editedGraphicsText);
            }
            else
            {
                if (textBox == null)
                    return;
                textBox.Focus();
            }
        }

        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //如果不允许被焦点改变，则重新弹出来
            if (drawingCanvas.is_can_set_focus)
            {
                drawingCanvas.HideTextbox(editedGraphicsText);
            }
            else
            {
                if (textBox == null)
                    return;
                textBox.Focus();
            }
        }

        // accessors
        public string OldText
        {
            get { return oldText; }
        }
    }
}
