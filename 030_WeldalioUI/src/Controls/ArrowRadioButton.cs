/*
 * Reshapes a radio button's template Path into an arrow-like outline chosen by ArrowType.
 * OnApplyTemplate finds the template part named "radioButtonPath", caches it, and replaces its
 * geometry only for Left and Middel. Right, the default, keeps whatever geometry the template
 * draws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.UI.Controls
{
    public class ArrowRadioButton : RadioButton
    {
        private ArrowRadioButtonType _arrowType = ArrowRadioButtonType.Right;
        /// <summary>
        /// Set only when the template part is found; once set, later template applications skip the
        /// reshaping, so ArrowType needs its value before the first template is applied.
        /// </summary>
        private Path radioButtonPath { get; set; }

        public ArrowRadioButtonType ArrowType
        {
            get
            {
                return _arrowType;
            }
            set
            {
                _arrowType = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (radioButtonPath == null)
            {
                Path pathTemp;
                pathTemp = this.GetTemplateChild("radioButtonPath") as Path;
                if (pathTemp != null)
                {

                            radioButtonPath = pathTemp;
                            // Left outlines a 90x24 box whose left edge has a notch running in to
                            // (10,12). Middel adds a point at (100,12) on the right, making a
                            // 100-wide chevron.
                            if (this.ArrowType.Equals(ArrowRadioButtonType.Left))
                            {
                                radioButtonPath.Data = Geometry.Parse("M 0,0 L10,12 0,24 90,24  90,0 0,0");
                            }
                            else if (this.ArrowType.Equals(ArrowRadioButtonType.Middel))
                            {
                                radioButtonPath.Data = Geometry.Parse("M 0,0 L10,12 0,24 90,24 100,12 90,0 0,0");
                            }
                        
                    
                }
            }
        }
    }
}
