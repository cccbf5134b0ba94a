/*
 * Builds WPF effects on an element: a light band that sweeps through a gradient opacity mask, an
 * opacity fade, and a 3D viewport holding a flat quad shaped to the element's aspect ratio. The
 * animation methods only add children to the caller's Storyboard and bind them to the element, so
 * the caller still has to begin it. AddFlowAnimation installs the given brush as OpacityMask,
 * appends three stops and targets them by index. AddTransform3D gets its quad from
 * CreateItemGeometry and CreateMeshGeometry, which take face normals from
 * ArithmeticHelper.CalNormal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Weldalio.UI.Controls
{
    public static class AnimationEx
    {
        /// <summary>
        /// The index paths hold only if the brush has no stops when passed in. light_animation
        /// moves stop 1's Offset from startTime for duration in every case; the switch picks the
        /// stops, the direction and any extra animations.
        /// </summary>
        public static void AddFlowAnimation(this UIElement element,
            Storyboard storyboard, GradientBrush direction, TimeSpan duration,
            TimeSpan seperation, TimeSpan startTime, FlowType flowType)
        {
            var light_animation = new DoubleAnimation() { Duration = new Duration(duration), BeginTime = startTime };
            var color_animation = new ColorAnimation() { Duration = new Duration(TimeSpan.FromMilliseconds(0)) };
            element.OpacityMask = direction;
            switch (flowType)
            {
                // Stops start transparent, opaque, transparent, all at offset 0; stop 1 travels
                // from 0 to 1 and turns opaque at once when the storyboard begins.
                case FlowType.FlowOutFromStart:
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 0d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 0d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 0d));
                    light_animation.From = 0;   // 光线消散尾部初始位置
                    light_animation.To = 1;     // 光线消散尾部结束位置
                    color_animation.From = Color.FromArgb(0, 0, 0, 0);   // 光线头部从透明到不透明
                    color_animation.To = Color.FromArgb(255, 0, 0, 0);
                    storyboard.Children.Add(color_animation);
                    Storyboard.SetTarget(color_animation, element);
                    Storyboard.SetTargetProperty(color_animation, new PropertyPath("OpacityMask.(GradientBrush.GradientStops)[1].Color"));
                    break;
                // Stops start opaque at 0, opaque at 1 and transparent at 1; stop 1 travels back
                // from 1 to 0 and turns transparent at once when the storyboard begins.
                case FlowType.FlowOutFromEnd:
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 0d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 1d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 1d));
                    light_animation.From = 1;   // 光线消散尾部初始位置
                    light_animation.To = 0;     // 光线消散尾部结束位置
                    color_animation.From = Color.FromArgb(255, 0, 0, 0);
                    color_animation.To = Color.FromArgb(0, 0, 0, 0);
                    storyboard.Children.Add(color_animation);
                    Storyboard.SetTarget(color_animation, element);
                    Storyboard.SetTargetProperty(color_animation, new PropertyPath("OpacityMask.(GradientBrush.GradientStops)[1].Color"));
                    break;
                // Stops start opaque, transparent, transparent at offset 0; stops 1 and 2 both
                // travel from 0 to 1, with stop 2 trailing.
                case FlowType.FlowInFromStart:
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(255, 0, 0, 0), 0d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 0d));
                    direction.GradientStops.Add(new GradientStop(Color.FromArgb(0, 0, 0, 0), 0d));
                    light_animation.From = 0;   // 光线消散尾部初始位置
                    light_animation.To = 1;     // 光线消散尾部结束位置
                    // Stop 2 starts seperation later and runs for duration minus seperation, so
                    // both stops reach 1 at startTime + duration. With duration 1 s, seperation
                    // 0.3 s and startTime 0, stop 1 is at 0.3 when stop 2 leaves 0. seperation
                    // must not exceed duration, since Duration rejects a negative TimeSpan.
                    var auxiliary_animation = new DoubleAnimation()
                    {
                        Duration = new Duration(duration - seperation),
                        BeginTime = seperation + startTime,
                        From = 0,   // 光线消散尾部初始位置
                        To = 1      // 光线消散尾部结束位置
                    };
                    storyboard.Children.Add(auxiliary_animation);
                    Storyboard.SetTarget(auxiliary_animation, element);
                    Storyboard.SetTargetProperty(auxiliary_animation, new PropertyPath("OpacityMask.(GradientBrush.GradientStops)[2].Offset"));

                    color_animation.From = Color.FromArgb(0, 0, 0, 0);   // 光线头部从透明到不透明
                    color_animation.To = Color.FromArgb(255, 0, 0, 0);

                    // Stop 1 turns opaque only after both stops have reached 1.
                    color_animation.BeginTime = startTime + duration;
                    color_animation.Duration = new Duration();
                    storyboard.Children.Add(color_animation);
                    Storyboard.SetTarget(color_animation, element);
                    Storyboard.SetTargetProperty(color_animation, new PropertyPath("OpacityMask.(GradientBrush.GradientStops)[1].Color"));

                    break;
                // Other values add no stops and no colour animation.
                default:
                    break;
            }
            storyboard.Children.Add(light_animation);
            Storyboard.SetTarget(light_animation, element);
            Storyboard.SetTargetProperty(light_animation, new PropertyPath("OpacityMask.(GradientBrush.GradientStops)[1].Offset"));
        }
        /// <summary>
        /// Fades Opacity over duration seconds, from 0 to 1 when flowin is true and from 1 to 0
        /// otherwise. It has no BeginTime, so it starts with the storyboard.
        /// </summary>
        public static void AddFade(this UIElement element, Storyboard storyboard, bool flowin, double duration)
        {
            var doubleAnimation = new DoubleAnimation();
            if (flowin)
            {
                doubleAnimation.From = 0;
                doubleAnimation.To = 1;
            }
            else
            {
                doubleAnimation.From = 1;
                doubleAnimation.To = 0;
            }
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(duration));
            storyboard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation, element);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(UIElement.OpacityProperty));
        }

        #region 3d 动画
        /// <summary>
        /// Returns a new Viewport3D and leaves the element unchanged; only its Width and Height are
        /// read, and the DiffuseMaterial gets no brush. angle is in degrees about axisVector.
        /// </summary>
        public static Viewport3D AddTransform3D(this FrameworkElement element, Vector3D axisVector, double angle, double offsetX, double offsetY, double offsetZ)
        {
            Viewport3D viewport = new Viewport3D();
            // At z = 3 looking down -Z, the camera faces the quad, which lies in the z = 0 plane
            // within -1 to 1 on each axis.
            PerspectiveCamera camera = new PerspectiveCamera()
            {
                Position = new Point3D(0, 0, 3),    //相机位置  
                UpDirection = new Vector3D(0, 1, 0), //Y轴正方向  
                LookDirection = new Vector3D(0, 0, -1),
                FieldOfView = 100, //视野广度  
                FarPlaneDistance = double.PositiveInfinity, //远平面到相机距离  
            };
            viewport.Camera = camera;
            ModelVisual3D modelLight1 = new ModelVisual3D()
            {
                Content = new DirectionalLight()
                {
                    Color = Colors.White,
                    Direction = new Vector3D(1, 0, -4),
                },
            };
            ModelVisual3D modelLight2 = new ModelVisual3D()
            {
                Content = new DirectionalLight()
                {
                    Color = Colors.White,
                    Direction = new Vector3D(-1, 0, -4),
                },
            };

            ModelVisual3D modelItem = new ModelVisual3D();
            AxisAngleRotation3D axisAngleRotation3D = new AxisAngleRotation3D(axisVector, angle);
            TranslateTransform3D translateTransform3D = new TranslateTransform3D(offsetX, offsetY, offsetZ);
            // Transform3DGroup children apply in order, so the quad rotates about an axis through
            // the origin first and is moved by the offsets afterwards.
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(new RotateTransform3D(axisAngleRotation3D));
            transform3DGroup.Children.Add(translateTransform3D);
            Model3DGroup modelgroup = new Model3DGroup();
            modelgroup.Children.Add(new GeometryModel3D(CreateItemGeometry(element), new DiffuseMaterial()));
            modelgroup.Transform = transform3DGroup;
            modelItem.Content = modelgroup;

            viewport.Children.Add(modelLight1);
            viewport.Children.Add(modelLight2);
            viewport.Children.Add(modelItem);
            return viewport;
        }

        private static Geometry3D CreateItemGeometry(this FrameworkElement element)
        {
            // The longer side spans -1 to 1 and the shorter side shrinks in proportion. For Width
            // 200 and Height 100, heightRatio is 1 - 100/200 = 0.5, giving y from -0.5 to 0.5. A
            // square gives 0 for both ratios. An unset (NaN) Width or Height makes both ratios
            // NaN.
            double widthRatio = element.Width > element.Height ? 0 : 1 - element.Width / element.Height;
            double heightRatio = element.Width < element.Height ? 0 : 1 - element.Height / element.Width;
            Point3D p0 = new Point3D(-1 + widthRatio, -1 + heightRatio, 0);
            Point3D p1 = new Point3D(1 - widthRatio, -1 + heightRatio, 0);
            Point3D p2 = new Point3D(1 - widthRatio, 1 - heightRatio, 0);
            Point3D p3 = new Point3D(-1 + widthRatio, 1 - heightRatio, 0);
            return CreateMeshGeometry(p0, p1, p2, p3);
        }

        /// <summary>
        /// Triangles 0-1-2 and 2-3-0 run counterclockwise seen from +Z, so both face the camera and
        /// CalNormal gives each a +Z normal.
        /// </summary>
        private static MeshGeometry3D CreateMeshGeometry(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            Point3DCollection point = new Point3DCollection()
            {
                p0,p1,p2,p3
            };
            Int32Collection index = new Int32Collection
            {
                0,1,2,2,3,0
            };
            // The first four map p0 to (0,1), p1 to (1,1), p2 to (1,0) and p3 to (0,0), flipping V
            // because Y grows upward.
            PointCollection UV = new PointCollection()
            {
                new Point(0,1),new Point(1,1),new Point(1,0),
                new Point(0,0),new Point(1,0),new Point(1,1),
            };
            Vector3DCollection normals = new Vector3DCollection()
            {
                ArithmeticHelper.CalNormal(p0,p1,p2),
                ArithmeticHelper.CalNormal(p2,p3,p0)
            };
            var geometry = new MeshGeometry3D()
            {
                Positions = point,
                TriangleIndices = index,
                TextureCoordinates = UV,
                Normals = normals
            };
            geometry.Freeze();
            return geometry;
        }
        #endregion
    }
}
