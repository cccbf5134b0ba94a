/*
 * Pairs a WPF Pen with the theme resource key it came from, taking the pen from the theme's pen
 * factory when it makes one and otherwise building one from the theme's brush table.
 */
using System;
using System.Windows.Media;

namespace GalvoLin.Abstractions
{
    public class ResourceItem<T> where T : class
    {
        public string ResourceKey { get; set; }

        public ResourceItem(string key)
        {
            ResourceKey = key;
        }
    }

    public class ResourcePen : ResourceItem<Pen>
    {
        public Pen Pen { get; set; }

        /// <summary>
        /// The key constructor runs first with an empty key, and then its pen is replaced by the
        /// given one; a null pen throws ArgumentNullException.
        /// </summary>
        public ResourcePen(Pen pen) : this(String.Empty)
        {
            Pen = pen ?? throw new ArgumentNullException();
        }

        public ResourcePen(string key) : base(key)
        {
            Pen pen = Weldalio.UI.Theme.Pens.MakePen(key);

            if (pen != null)
            {
                Pen = pen;
                return;
            }

            // No pen was made, so build one from the looked-up brush.
            Pen = new Pen { Brush = Weldalio.UI.Theme.Brushes[key] as Brush };
        }
    }

}
