/*
 * Defines shared routed commands for chart input. Each is created once in the static constructor
 * with BaseChartGroup as its owner type and one default input gesture. The wheel commands use
 * MouseWheelGestrue with a direction, and the rest use KeyGesture for the arrow keys or Escape, so
 * a command binding for one of them is invoked by its gesture.
 */
using System.Windows.Input;


namespace Weldalio.DataVisualization
{
    public class ChartCommands
    {
        /// <summary>
        /// 鼠标滑轮down
        /// </summary>
        public static RoutedUICommand MouseWheelDownCommand
        {
            get;
        }

        /// <summary>
        /// 鼠标滑轮up
        /// </summary>
        public static RoutedUICommand MouseWheelUpCommand
        {
            get;
        }

        /// <summary>
        /// 键盘按键上
        /// </summary>
        public static RoutedUICommand KeyUpCommand
        {
            get;
        }

        /// <summary>
        /// 键盘按键下
        /// </summary>
        public static RoutedUICommand KeyDownCommand
        {
            get;
        }

        /// <summary>
        /// 键盘按键左
        /// </summary>
        public static RoutedUICommand KeyLeftCommand
        {
            get;
        }

        /// <summary>
        /// 键盘按键右
        /// </summary>
        public static RoutedUICommand KeyRightCommand
        {
            get;
        }

        /// <summary>
        /// UI触发左方向键命令
        /// </summary>
        private static RoutedUICommand LeftArrowUICommand
        {
            get;
        }

        /// <summary>
        /// UI触发右方向键命令
        /// </summary>
        private static RoutedUICommand RightArrowUICommand
        {
            get;
        }

        /// <summary>
        /// UI触发ESC命令
        /// </summary>
        public static RoutedUICommand EscapeUICommand
        {
            get;
        }

        /// <summary>
        /// A static constructor runs once, before any member is first used, so every property below
        /// is set before any caller can read it.
        /// </summary>
        static ChartCommands()
        {
            // The first argument is the display text and the second is the command name; each
            // command here uses the same string for both.
            MouseWheelDownCommand = new RoutedUICommand("MouseWheelDown", "MouseWheelDown", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new MouseWheelGestrue(MouseWheelDirection.Down)
            });

            MouseWheelUpCommand = new RoutedUICommand("MouseWheelUp", "MouseWheelUp", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new MouseWheelGestrue(MouseWheelDirection.Up)
            });

            KeyUpCommand = new RoutedUICommand("KeyUp", "KeyUp", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new KeyGesture(Key.Up)
            });

            KeyDownCommand = new RoutedUICommand("KeyDown", "KeyDown", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new KeyGesture(Key.Down)
            });

            KeyLeftCommand = new RoutedUICommand("KeyLeft", "KeyLeft", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new KeyGesture(Key.Left)
            });

            KeyRightCommand = new RoutedUICommand("KeyRight", "KeyRight", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new KeyGesture(Key.Right)
            });

            // These two private commands carry the same Left and Right key gestures as
            // KeyLeftCommand and KeyRightCommand.
            LeftArrowUICommand = new RoutedUICommand("LeftArrow", "LeftArrow", typeof(BaseChartGroup), new InputGestureCollection()
           {
                new KeyGesture(Key.Left)
           });

            RightArrowUICommand = new RoutedUICommand("RightArrow", "RightArrow", typeof(BaseChartGroup), new InputGestureCollection()
           {
                new KeyGesture(Key.Right)
           });

            EscapeUICommand = new RoutedUICommand("Escape", "Escape", typeof(BaseChartGroup), new InputGestureCollection()
            {
                new KeyGesture(Key.Escape)
            });
        }


    }
}
