using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The level-2 settings box's home panel (the 158-wide left column before a refresh): the
    /// days left of the user's level-2 rights and the two labels that start the refresh
    /// (Level2SettingBox hooks <see cref="tip2"/> and <see cref="UpLab"/>), and the level-2 rights'
    /// expiry that the title bar's user centre asks for.
    /// </summary>
    public partial class Level2SettinHome
    {
        /// <summary>
        /// The end of the user's level-2 rights: days left (NaN while not known) and the date.
        /// </summary>
        public class Level2PermissionTime
        {
            public double LeftDays { get; set; } = double.NaN;
            public DateTime EndTime { get; set; }
        }

        /// <summary>
        /// The days left that the home panel shows, handed on by the user centre before it opens
        /// the settings box; NaN while not known.
        /// </summary>
        public static double LeftDays { get; set; } = double.NaN;

        /// <summary>
        /// Asks the context's rights centre (the level-2 expiry service); without a context, a
        /// level-2 right or a readable answer the days stay NaN.
        /// </summary>
        public static async Task<Level2PermissionTime> GetLevel2PermissionTime()
        {
            var result = new Level2PermissionTime();
            var rightCenter = WeldalioContextHelper.WeldalioContext?.GetInterface<IRightCenter>();
            var date = rightCenter == null ? null : await rightCenter.GetLevel2RightExpirationDate();
            if (date != null)
            {
                result.LeftDays = date.LeftDays;
                result.EndTime = date.ExpirationDate;
            }
            return result;
        }

        public Label UpLab = new Label()
        {
            Width = 16,
            Padding = ThickNessHelper.zero,
            Margin = new Thickness(0, 6, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Center
        };

        public Label tip2 = new Label()
        {
            Content = "L2权限更新",
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        public Level2SettinHome()
        {
            StackPanel pnl = new StackPanel
            {
                Orientation = Orientation.Vertical,
                Width = 158
            };
            UpLab.Content = new WeldalioIconConst("DrawingGroup.NotifiUp") { Width = 16 };
            pnl.Children.Add(UpLab);
            pnl.Children.Add(tip2);
            if (!double.IsNaN(LeftDays))
            {
                Label days = new Label()
                {
                    Content = "剩余" + LeftDays + "天",
                    Margin = new Thickness(0, 20, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                days.SetForegroundKey(BrushKeys.C1);
                days.SetFontSizeKey(FontKeys.Smaller);
                pnl.Children.Add(days);
            }
            tip2.Cursor = System.Windows.Input.Cursors.Hand;
            UpLab.Cursor = System.Windows.Input.Cursors.Hand;
            Content = pnl;
        }
    }
}
