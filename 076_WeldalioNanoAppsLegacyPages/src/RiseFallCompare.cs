/*
 * Draws a horizontal bar split into slanted segments, one per positive count, and prints each
 * count over its segment. Positive values given to Percents are kept together with the brush key
 * at the same index in _brushes, so the two lists stay aligned. Init shows the dock panel and
 * rebuilds the shapes on every size change. MakeVerticalControlVer asks Calc_X for each segment's
 * width and MakeQuadrilateralPointHorizon for its corners. Length and Altitude size the dock, and
 * Angle sets the slant of the joins between segments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Weldalio.UI.Controls;

using Weldalio.UI;

namespace Weldalio.NanoApps.LegacyPages
{
    public class RiseFallCompare : UserControl,INewThemeColorChangedInterface
    {
        DockPanel dock;
        List<int> _perc;

        public List<string> Brushesss;

        public double Angle;

        /// <summary>
        /// Setting Percents appends rather than replaces. Each positive value goes to _perc, and
        /// the brush key at the same index in _brushes goes to Brushesss. Zero or negative values
        /// and their brushes are dropped. Example: [3, 0, 5] with brushes [a, b, c] yields [3, 5]
        /// and [a, c]. _brushes must be assigned first and hold at least as many entries.
        /// </summary>
        private List<int> Percents 
        { 
            get { return _perc; }
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    if (value[i] > 0)
                    {
                        Brushesss.Add(_brushes[i]);
                        _perc.Add(value[i]);
                    }
                }
            }
        }
        public List<string> _brushes { get; set; }

        private double length;

        private double altitude;

        /// <summary>
        /// Width of the whole bar; Calc_X divides it among the segments.
        /// </summary>
        public double Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
                dock.Width = length;
            }
        }

        public double Altitude
        {
            get
            {
                return altitude;
            }
            set
            {
                altitude = value;
                dock.Height = altitude;
            }
        }

        public string color_profile_name { get; set; }

        public void Init() 
        {
            this.Margin = new System.Windows.Thickness(4, 0, 4, 0);

            this.Content = this.dock;

            // Each resize clears every shape and label and builds them again from the current
            // Length, Altitude and Angle.
            SizeChanged += (sender, e) =>
            {
                dock.Children.Clear();
                MakeVerticalControlVer();
            };
        }

        private void MakeVerticalControlVer()
        {
            bool flag = false;
            double lastlen = 0f;

            // Horizontal run of each slanted join over the bar's height; Math.Tan takes radians.
            // Example: Altitude 20 and Angle π/4 give tan 1, so delta_x is 20.
            double delta_x = Altitude / Math.Tan(Angle);

            // A single segment needs no slant: the dock background takes its brush, and the label
            // sits at the left.
            if (Percents.Count == 1)
            {
                dock.SetBackgroundKey(Brushesss.First());
                CreateLabelContext(Percents.First(), 0);
                return;
            }

            Point startpoint = new Point(0, 0);
            for (int i = 0; i < Percents.Count; i++)
            {
                if (Percents[i] > 0)
                {
                    // A segment's share is its count divided by the sum of all counts.
                    double x = Calc_X(i, delta_x, ((Percents[i] * 1.0d) / Percents.Sum()), ref flag, ref lastlen);
                    Polygon polygon = new Polygon();
                    var pointgc = MakeQuadrilateralPointHorizon(i, startpoint, x, delta_x, Altitude);
                    polygon.Points = pointgc;
                    polygon.Fill = Theme.Brushes[Brushesss[i]];
                    dock.Children.Add(polygon);
                    // The shape's top-right x, pointgc[1].X, becomes the label's negative left
                    // margin, which pulls the label back over the shape just docked.
                    CreateLabelContext(Percents[i], pointgc[1].X);
                    DockPanel.SetDock(polygon, Dock.Left);
                    // Only the first shape starts at local x 0. Every later one starts at delta_x,
                    // so its slanted left edge lines up with the previous shape's slanted right
                    // edge.
                    startpoint.X += (startpoint.X == 0) ? delta_x : 0;
                }
            }
        }

        /// <summary>
        /// Returns one segment's width and adds it to lastlen. Once flag is set, every later
        /// segment gets the 15-unit minimum. delta_path is the bar width left after the slanted
        /// joins. Example: Length 200, three segments and delta_x 20 give delta_path 160.
        /// </summary>
        private double Calc_X(int i, double delta_x, double perc, ref bool flag, ref double lastlen)
        {
            int Fixed_Length = 15;

            double delta_path = this.Length - ((Percents.Count - 1) * delta_x);

            if (Percents.Count == 3)
            {
                if (flag)
                {
                    lastlen += Fixed_Length;
                    return Fixed_Length;
                }

                if (i == 0)
                {
                    // If the other two segments would get 30 or less, the first takes all but 15
                    // for each of them. Example: perc 0.9 leaves 160 − 144 = 16, so the widths are
                    // 130, 15 and 15.
                    if (delta_path - (delta_path * perc) <= 2 * Fixed_Length)
                    {
                        flag = true;
                        lastlen += (delta_path - 2 * Fixed_Length);
                        return (delta_path - 2 * Fixed_Length);
                    }
                    else
                    {
                        lastlen += (delta_path * perc);
                        return delta_path * perc;
                    }
                }
                else if (i == 1)
                {
                    // The middle segment gets the minimum if its own share is 15 or less, or if it
                    // would leave 15 or less for the last segment.
                    if (((delta_path - lastlen - (delta_path * perc) <= Fixed_Length)) || (delta_path * perc <= Fixed_Length))
                    {
                        lastlen += Fixed_Length;
                        return Fixed_Length;
                    }
                    else
                    {
                        lastlen += (delta_path * perc);
                        return delta_path * perc;
                    }
                }
                else if (i == 2)
                {
                    // The last segment takes whatever width remains, so the three widths add up to
                    // delta_path.
                    return delta_path - lastlen;
                }
                lastlen += (delta_path * perc);
                return delta_path * perc;
            }
            else
            {
                if (flag)
                {
                    lastlen += Fixed_Length;
                    return Fixed_Length;
                }

                // For counts other than three, only the first segment triggered by this check
                // shrinks to leave 15 for each of the others.
                if (delta_path - (delta_path * perc) <= (Percents.Count - 1) * Fixed_Length)
                {
                    // Example with two segments: Length 200 and delta_x 20 give delta_path 180.
                    // With perc 0.95 only 9 would remain, so the first segment gets 165 and the
                    // second gets 15 through the flag branch.
                    flag = true;
                    lastlen += (delta_path - (Percents.Count - 1) * Fixed_Length);
                    return (delta_path - (Percents.Count - 1) * Fixed_Length);
                }
                else
                {
                    lastlen += (delta_path * perc);
                    return delta_path * perc;
                }
            }
        }

        private void CreateLabelContext(int num, double position)
        {
            Label label = new Label
            {
                Margin = new Thickness(-position, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                Padding = new Thickness(0),
            };
            label.SetForegroundKey("Brush.C1");
            label.FontSize = Theme.Fonts.Smaller;
            label.Content = num.ToString();
            dock.AddChild(label, Dock.Left);
        }

        /// <summary>
        /// Corners run top-left, top-right, bottom-right, bottom-left. The first segment has a
        /// straight left edge and a slanted right edge, the last has a slanted left edge and a
        /// straight right edge, and middle ones slant on both sides. Example for a middle segment:
        /// startpoint (20,0), x 50, delta_x 20 and y 20 give (20,0), (70,0), (50,20), (0,20).
        /// </summary>
        PointCollection MakeQuadrilateralPointHorizon(int i, Point startpoint, double x, double delta_x, double y)
        {
            PointCollection points = new PointCollection();
            points.Add(startpoint);
            if (i == 0)
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point(startpoint.X + x - delta_x, y));
                points.Add(new Point(startpoint.X, y));
            }
            else if(i == Percents.Count - 1)
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point(startpoint.X + x, y));
                points.Add(new Point(startpoint.X - delta_x, y));
            }
            else
            {
                points.Add(new Point(startpoint.X + x, startpoint.Y));
                points.Add(new Point(startpoint.X + x - delta_x, y));
                points.Add(new Point(startpoint.X - delta_x, y));
            }

            return points;
        }

        public void HandleThemeColorChanged()
        {
            // Polygon fills are read from Theme.Brushes when the shapes are built, so new colors
            // need a rebuild. A hidden control is left as it is until its next rebuild.
            if (this.IsVisible)
            {
                dock.Children.Clear();
                MakeVerticalControlVer();
            }
            return;
        }
    }
}
