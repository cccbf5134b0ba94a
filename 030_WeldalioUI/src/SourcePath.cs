/*
 * Builds shape paths whose geometry and fill are looked up by theme resource key, and finds the
 * resource dictionary that holds a given drawing key; callers reach the one instance through
 * Current.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.UI
{
    public class SourcePath
    {
        private SourcePath()
        {

        }

        /// <summary>
        /// 动态创建path对象
        /// </summary>
        /// <param name="geometry_key">Geometry的key</param>
        /// <param name="brushKey">画刷的key</param>
        /// <returns></returns>
        public Path MakePath(string geometry_key, string brushKey)
        {
            Path p = new Path();
            p.Stretch = Stretch.Fill;

            // Resource references resolve dynamically, so the path follows later changes to these
            // two keys.
            p.SetResourceReference(Path.DataProperty, geometry_key);
            p.SetResourceReference(Shape.FillProperty, brushKey);
            return p;
        }

        public ResourceDictionary FindDrawingResources(string drawingkey)
        {
            return Theme.FindResourceDictionary(drawingkey, Application.Current.Resources);
        }

        internal static SourcePath Current { get; set; } = new SourcePath();
    }
}
