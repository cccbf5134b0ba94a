/*
 * Helpers that build WPF animations: two append a rotate or vertical-move animation for an element
 * to a storyboard and return it for chaining, one builds a two-faced 3D card whose rotation
 * Set3DRotateAnimation then flips, and one plays a storyboard forward on mouse enter and back on
 * mouse leave. Durations are in milliseconds.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;


namespace Product.Voyager.Animation
{
    public static class AnimationExtension
    {

        #region 操作动画

        /// <summary>
        /// 向动画中加入中心点旋转动画
        /// </summary>
        /// <param name="story">已知的动画</param>
        /// <param name="target">目标关联对象</param>
        /// <param name="delay">持续时间</param>
        /// <param name="angle">要旋转的角度</param>
        /// <returns></returns>
        public static Storyboard AddRotateCenter(this Storyboard story, UIElement target, double delay, double angle)
        {
            var rotation = new RotateTransform() { };//添加旋转
            rotation.Freeze();
            // Runs from 0 on every play, so delay 300 and angle 90 always give a quarter turn over
            // 0.3 s, never one added to an earlier turn.
            DoubleAnimation rotateAnimation = new DoubleAnimation(0, angle, new Duration(TimeSpan.FromMilliseconds(delay)));
            // Each call replaces the target's RenderTransform, so if both add methods are used on
            // one target, both property paths resolve against the last transform set.
            target.RenderTransform = rotation;
            target.RenderTransformOrigin = new Point(0.5, 0.5);
            story.Children.Add(rotateAnimation);
            Storyboard.SetTarget(rotateAnimation, target);
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("RenderTransform.Angle"));
            return story;
        }

        /// <summary>
        /// 向动画加入Y轴平移动画
        /// </summary>
        /// <param name="story">已知的动画</param>
        /// <param name="target">目标关联对象</param>
        /// <param name="delay">持续时间</param>
        /// <param name="distance">平移距离</param>
        /// <returns></returns>
        public static Storyboard AddTranslation(this Storyboard story, UIElement target, double delay, double distance)
        {
            TranslateTransform translate = new TranslateTransform();
            translate.Freeze();
            // Moves the element from its layout position by distance along Y, positive being down,
            // starting from 0 on each play.
            DoubleAnimation translateAnimation = new DoubleAnimation(0, distance, new Duration(TimeSpan.FromMilliseconds(delay)));
            target.RenderTransform = translate;
            target.RenderTransformOrigin = new Point(0.5, 0);
            story.Children.Add(translateAnimation);
            Storyboard.SetTarget(translateAnimation, target);
            Storyboard.SetTargetProperty(translateAnimation, new PropertyPath("RenderTransform.Y"));
            return story;
        }

        /// <summary>
        /// viewport3d操作,绑定3D翻转动画
        /// </summary>
        /// <param name="origin">正面</param>
        /// <param name="current">背面</param>
        /// <param name="viewport3D">转换完成后的元素</param>
        /// <returns>对应x轴或y轴的动画</returns>
        public static AxisAngleRotation3D Add3DRotate(this FrameworkElement origin, FrameworkElement current, out Viewport3D viewport3D)
        {
            //viewport3d操作
            viewport3D = new Viewport3D();
            // The camera sits 72 units out on the Z axis looking at the origin, where both 60×60
            // quads lie.
            var viewport = viewport3D;

            //视图相关
            viewport.Camera = new PerspectiveCamera()
            {
                Position = new Point3D(0, 0, 72),
                LookDirection = new Vector3D(0, 0, -1)
            };

            //初始画刷材料
            var material = new DiffuseMaterial();
            var content = new Viewport2DVisual3D()
            {
                Visual = origin,
                Material = material,
            };
            // Marking the material as the visual host renders origin onto the quad's surface.
            Viewport2DVisual3D.SetIsVisualHostMaterial(material, true);
            // Vertices run top-left, bottom-left, bottom-right, top-right; triangles 0,1,2 and
            // 0,2,3 wind counter-clockwise as the camera sees them, so this face shows at angle 0.
            content.Geometry = new MeshGeometry3D()
            {
                Positions = new Point3DCollection(new[] {
                new Point3D(-30, 30, 0),
                new Point3D(-30, -30, 0),
                new Point3D(30, -30, 0),
                new Point3D(30, 30, 0)
            }),
                TriangleIndices = new Int32Collection(new[] {
                0,1,2,0,2,3
            }),
                TextureCoordinates = new PointCollection(new[] {
                new Point(0, 0),
                new Point(0, 1),
                new Point(1, 1),
                new Point(1, 0)
            })
            };

            //选中画刷材料
            var material2 = new DiffuseMaterial();
            var content2 = new Viewport2DVisual3D()
            {
                Visual = current,
                Material = material2,
            };
            Viewport2DVisual3D.SetIsVisualHostMaterial(material2, true);
            // Same quad mirrored in x, so it faces away and stays hidden at angle 0; after a 180°
            // turn about Y it faces the camera, and since its texture coordinates match the front,
            // current shows unmirrored.
            content2.Geometry = new MeshGeometry3D()
            {
                Positions = new Point3DCollection(new[] {
                new Point3D(30, 30, 0),
                new Point3D(30, -30, 0),
                new Point3D(-30, -30, 0),
                new Point3D(-30, 30, 0)
            }),
                TriangleIndices = new Int32Collection(new[] {
                0,1,2,0,2,3
            }),
                TextureCoordinates = new PointCollection(new[] {
                new Point(0,0),
                new Point(0, 1),
                new Point(1, 1),
                new Point(1, 0)
            })
            };

            //实体控制元素
            ContainerUIElement3D transform = new ContainerUIElement3D();
            // One container holds both faces so the single transform below turns them together.
            viewport.Children.Add(transform);
            transform.Children.Add(content);
            transform.Children.Add(content2);

            //rotation变换类
            var rotation = new AxisAngleRotation3D() { Angle = 0, Axis = new Vector3D(0, 1, 0) };
            // Rotation about the Y axis flips the card sideways; this rotation object is the
            // return value.
            transform.Transform = new RotateTransform3D() { Rotation = rotation };

            //光源
            viewport.Children.Add(new ModelVisual3D()
            {
                Content = new AmbientLight()
                {
                    Color = Color.FromArgb(0, 255, 255, 255)
                }
            });

            return rotation;
        }
        /// <summary>
        /// 应用3D翻转动画
        /// </summary>
        /// <param name="axisAngleRotation3D"></param>
        /// <param name="during">持续时间</param>
        /// <param name="angle">要翻转的角度</param>
        public static void Set3DRotateAnimation(this AxisAngleRotation3D axisAngleRotation3D, double during, double angle = 180)
        {
            CubicEase ease = new CubicEase();
            ease.EasingMode = EasingMode.EaseIn;
            DoubleAnimation da = new DoubleAnimation()
            {
                EasingFunction = ease,
            };
            da.Duration = new Duration(TimeSpan.FromMilliseconds(during));
            var value = axisAngleRotation3D.Angle;
            // A multiple of 180 means the card rests on a face and the flip continues from it; any
            // other value means an interrupted flip, which restarts from 0. E.g. 180 animates
            // 180→360, 95 animates 0→180.
            if (value % 180 != 0d)
            {
                value = 0d;
            }
            da.From = value;
            da.To = value + angle;
            // Reading Angle above returns the animated value still held after a finished flip;
            // this call replaces any running Angle animation.
            axisAngleRotation3D.BeginAnimation(AxisAngleRotation3D.AngleProperty, da);
        }
        #endregion

        /// <summary>
        /// 适用于 MOUSE_ENTER\MOUSE_LEAVE事件的动画顺序反转
        /// </summary>
        /// <param name="eventTarget">事件触发者</param>
        /// <param name="storyboard">动画</param>
        /// <param name="animationTarget">动画执行者</param>
        public static void SetRecoveryAnimation(this UIElement eventTarget, Storyboard storyboard, FrameworkElement animationTarget)
        {
            // Each call adds another pair of handlers rather than replacing earlier ones.
            eventTarget.MouseEnter += (sender, e) =>
            {
                storyboard.AutoReverse = false;
                // Passing true makes the storyboard controllable, which the Seek below requires.
                storyboard.Begin(animationTarget, true);
            };
            eventTarget.MouseLeave += (sender, e) =>
            {
                storyboard.AutoReverse = true;
                storyboard.Begin(animationTarget, true);
                // Offset 0 from the Duration origin is the end of the forward pass, so only the
                // reverse half plays back to the start; leaving before the forward run ends makes
                // the element jump to its end state first.
                storyboard.Seek(animationTarget, new TimeSpan(0, 0, 0), TimeSeekOrigin.Duration);
            };
        }
    }
}
