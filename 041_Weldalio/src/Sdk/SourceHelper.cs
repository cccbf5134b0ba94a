/*
 * Looks up theme brushes and drawing images by resource key and caches each result in two
 * dictionaries held by the single shared instance Current. Because the instance listens for theme
 * colour events, any such event empties both caches, so later lookups read from the current theme.
 * A brush key the theme lacks yields the Text brush, or transparent if even that is missing; an
 * image key the theme lacks yields null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 请注意：本类很关键，切换皮肤会影响到所有的组件，请新增控件时考虑到。
    /// </summary>
    public sealed class SourceHelper :IWeakEventListener
    {
        public static SourceHelper Current = new SourceHelper();

        /// <summary>
        /// Fallback for missing brush keys; while null it shows that init_brush has not run yet.
        /// </summary>
        public Brush DefautBrush = null;
        public Dictionary<string, Brush> BrushesDicionary = new Dictionary<string, Brush>();
        public Dictionary<string, DrawingImage> ImagesDicionary = new Dictionary<string, DrawingImage>();
        private SourceHelper()
        {
            // Subscribes to colour events of Theme.current; each one arrives in ReceiveWeakEvent
            // below.
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            try
            {
                ImagesDicionary.Clear();
                BrushesDicionary.Clear();
            }
            catch (Exception)
            {
            }
            // Returns true to the weak event manager whether or not the clearing threw.
            return true;
        }
        public void Clear()
        {
            ImagesDicionary.Clear();
            BrushesDicionary.Clear();
        }
        public Brush InquireBrush(string key)
        {
            if (string.IsNullOrEmpty(key))
                return Brushes.Transparent;
            // Set lazily on the first brush lookup; neither Clear nor a theme event resets it.
            if (DefautBrush == null)
                init_brush();
            Brush brush;
            if (BrushesDicionary.TryGetValue(key, out brush))
                return brush;
            brush = Theme.ResourceAs<Brush>(key);
            if (brush != null)
            {
                // Only brushes that were found are cached, so a missing key is looked up in the
                // theme again on every call.
                BrushesDicionary[key] = brush;
                return brush;
            }
            return DefautBrush;
        }
        public System.Windows.Controls.Image InquireImage(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            DrawingImage image;
            if (ImagesDicionary.TryGetValue(key, out image))
                return new System.Windows.Controls.Image() { Source = image };

            image = Theme.MakeDrawingImageFromDrawing(key);
            if (image != null)
            {
                ImagesDicionary[key] = image;
                return new System.Windows.Controls.Image() { Source = image };
            }
            return null;
        }
        public DrawingImage GetDrawingImage(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            DrawingImage image;
            if (ImagesDicionary.TryGetValue(key, out image))
                return image;

            // Uses the same cache as InquireImage, so either method fills it for the other.
            image = Theme.MakeDrawingImageFromDrawing(key);
            if (image != null)
            {
                ImagesDicionary[key] = image;
                return image;
            }
            return null;
        }

        public void init_brush()
        {
            DefautBrush = Theme.ResourceAs<Brush>(BrushKeys.Text);
            if (DefautBrush == null)
               DefautBrush = Brushes.Transparent;
        }

    }
}
