/*
 * Radio button that reshapes its template's path named radioButtonPath from ArrowType once the
 * template is applied; Left and Middel install fixed outlines, while Right keeps the template's
 * own geometry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.UI.Controls;

public class ArrowRadioButton : RadioButton
{
	private Path radioButtonPath { get; set; }

	public ArrowRadioButton()
	{}
	
	private ArrowRadioButtonType _arrowType = ArrowRadioButtonType.Right;
	public ArrowRadioButtonType ArrowType
	{
		set { _arrowType = value; }
		get { return _arrowType; }
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		// The path is captured only once and ArrowType has no change callback, so setting
		// ArrowType after this runs leaves the shape unchanged.
		if (radioButtonPath == null)
		{
			var radioButton_path = GetTemplateChild("radioButtonPath") as Path;
			if (radioButton_path != null)
			{
				radioButtonPath = radioButton_path;
				if (ArrowType.Equals(ArrowRadioButtonType.Left))
				{
					radioButtonPath.Data = Geometry.Parse("M 0,0 L10,12 0,24 90,24  90,0 0,0");
				}
				else if(ArrowType.Equals(ArrowRadioButtonType.Middel))
				{
					radioButtonPath.Data = Geometry.Parse("M 0,0 L10,12 0,24 90,24 100,12 90,0 0,0");
				}
			}
		}

	}

}
