using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// An image of a picture file that plays the frames of an animated GIF in a loop, each for the
    /// delay the file gives it; a still picture (PNG, one frame) just shows. A missing file shows
    /// nothing.
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>The GIF default when a frame gives no delay: 1/10 s.</summary>
        private const ushort DefaultDelay = 10;

        public GifImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            var decoder = BitmapDecoder.Create(new Uri(Path.GetFullPath(path)), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            Source = decoder.Frames[0];
            if (decoder.Frames.Count < 2)
            {
                return;
            }
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += FrameDelay(frame);
            }
            animation.Duration = time;
            BeginAnimation(SourceProperty, animation);
        }

        /// <summary>A frame's delay, which GIF files keep in hundredths of a second.</summary>
        private static TimeSpan FrameDelay(BitmapFrame frame)
        {
            ushort delay = DefaultDelay;
            if (frame.Metadata is BitmapMetadata metadata && metadata.ContainsQuery("/grctlext/Delay")
                && metadata.GetQuery("/grctlext/Delay") is ushort value && value > 0)
            {
                delay = value;
            }
            return TimeSpan.FromMilliseconds(delay * 10);
        }
    }
}
