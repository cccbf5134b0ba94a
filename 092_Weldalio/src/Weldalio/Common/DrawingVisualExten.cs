/*
 * Extension that switches a DrawingVisual's bitmap cache: it adds a pixel-snapped cache at scale 1
 * only when none is set, and removes any existing cache when turned off.
 */
using System.Windows.Media;

namespace Weldalio.Common
{
    public static class DrawingVisualExten
    {
        public static void SetCacheMode(this DrawingVisual visual, bool useCacheMode)
        {
            if (useCacheMode && visual.CacheMode == null)
            {
                visual.CacheMode = new BitmapCache()
                {
                    SnapsToDevicePixels = true,
                    RenderAtScale = 1,
                }; ;
            }
            else if (!useCacheMode && visual.CacheMode != null)
            {
                visual.CacheMode = null;
            }
        }
    }
}
