/*
 * An adorner that puts itself into, and takes itself out of, its element's AdornerLayer as
 * IsAdorned changes, and exposes a CanDraw flag for subclasses to check when rendering.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace Weldalio.UI.Controls
{
    public class WeldalioShapeAdorner : Adorner
    {
        public WeldalioShapeAdorner(UIElement adornedElement) : base(adornedElement)
        {

        }

        private void AddToAdornerLayer()
        {
            // No layer is found when the element has no AdornerLayer above it; the flag is then
            // reset to false, so IsAdorned reports that nothing was attached.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (adornerLayer != null)
            {
                adornerLayer.Add(this);
            }
            else
            {
                _isAdorned = false;
            }
        }

        private void RemoveFromAdornerLayer()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(this);
            }
        }

        private bool _isAdorned;
        public bool IsAdorned
        {
            get => _isAdorned;
            set
            {
                // Setting the value it already has does nothing, so repeated sets neither add nor
                // remove again.
                if (_isAdorned != value)
                {
                    _isAdorned = value;

                    if (value)
                    {
                        // Removed first so that adding again does not stack on top of an earlier
                        // registration.
                        RemoveFromAdornerLayer();
                        AddToAdornerLayer();
                    }
                    else
                    {
                        RemoveFromAdornerLayer();
                    }
                }
            }
        }

        public bool CanDraw { get; set; }

    }
}
