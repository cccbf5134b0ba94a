/*
 * An Image whose Source comes from a dynamic resource named by key, and whose size follows an
 * IconSizePattern that defaults to Control. ResourceKey and ImageSourceKey share one stored key.
 * SetDrawing and the string constructor bind a key without storing it, so ResourceKey still
 * returns the earlier value afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class WeldalioIconConst : Image
    {
        private string resourcekey;
        
        public WeldalioIconConst()
        {
            // Applies the default Control size. The field initializer has already run at this
            // point, so _sizePattern is set.
            this.InitSize(_sizePattern);
        }

        public string ResourceKey
        {
            get
            {
                return resourcekey;
            }
            set
            {
                resourcekey = value;
                this.SetResourceReference(SourceProperty, resourcekey);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the size is set before the source is
        /// bound.
        /// </summary>
        public WeldalioIconConst(string geometryKey) : this()
        {
            this.SetDrawing(geometryKey);
        }
        
        public string ImageSourceKey
        {
            get => resourcekey;
            set => ResourceKey = value;
        }

        public void SetDrawing(string sourceKey)
        {
            this.SetResourceReference(SourceProperty, sourceKey);
        }

        private IconSizePattern _sizePattern = IconSizePattern.Control;
        
        public IconSizePattern SizePattern
        {
            get
            {
                return this._sizePattern;
            }
            set
            {
                // Resizes at once, overwriting any Width or Height set earlier.
                this._sizePattern = value;
                this.InitSize(value);
            }
        }

        /// <summary>
        /// Adaptive sets NaN width and height, so layout sizes the image. Any other pattern gives a
        /// square whose side comes from WeldalioIcon.SizePatternDictionary, and a pattern missing
        /// there throws KeyNotFoundException.
        /// </summary>
        private void InitSize(IconSizePattern iconSize)
        {
            if (iconSize != IconSizePattern.Adaptive)
            {
                double num = WeldalioIcon.SizePatternDictionary[iconSize];
                this.Width = num;
                this.Height = num;
            }
            else
            {
                this.Width = double.NaN;
                this.Height = double.NaN;
            }
        }
    }
}
