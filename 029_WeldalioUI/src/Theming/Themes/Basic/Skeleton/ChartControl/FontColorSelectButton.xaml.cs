/*
 * A toolbar-style button that shows a font color and opens a color-only popup to change it. The
 * popup is built lazily on the first mouse-up over the main border. Until then BrushKey only
 * updates SelectedBrush, and InitPalettePop replays the stored key into the popup when it is
 * created. A swatch picked in the popup flows back through PalettePop_ColorBorderMouseUp into
 * BrushKey, then out through FontBrushKeyChangedEvent. The remaining dependency properties hold
 * border, background and icon brushes and sizes, most of them tied to theme resources in the
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
	/// <summary>
	/// FontColorSelectButton.xaml 的交互逻辑
	/// </summary>
	public partial class FontColorSelectButton : UserControl
	{
		/// <summary>
		/// Null until the first click; every path that uses it either checks for null or runs after
		/// InitPalettePop has created it.
		/// </summary>
		private ColorOnlyPopup _palettePop;
		public event Action<FontColorSelectButton, string> FontBrushKeyChangedEvent;
		/// <summary>
		/// The default brush is read from Theme.Brushes once, when the type is initialized;
		/// afterwards BrushKey sets SelectedBrush directly rather than through a resource
		/// reference.
		/// </summary>
		public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(FontColorSelectButton),
	new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

		public Brush SelectedBrush
		{
			get { return (Brush)GetValue(SelectedBrushProperty); }
			set { SetValue(SelectedBrushProperty, value); }
		}



		private string _brushKey;
		public string BrushKey
		{
			get { return _brushKey; }
			set
			{
				// Assigning the key that is already stored does nothing, so the brush and the
				// popup selection are not recomputed.
				if (_brushKey != value)
				{
					_brushKey = value;
					SelectedBrush = Theme.Brushes[value];
					// Before the popup exists the key is only remembered; InitPalettePop applies
					// it when the popup is created.
					if (_palettePop != null)
					{
						SelectColorBorder(value);
						_palettePop.BorderInBackgroud = Theme.Brushes[value];
					}
				}
			}
		}


		public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontColorSelectButton),
			new FrameworkPropertyMetadata(true));

		public bool IsEnableHoverChange
		{
			get { return (bool)GetValue(IsEnableHoverChangeProperty); }
			set { SetValue(IsEnableHoverChangeProperty, value); }
		}



		public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(FontColorSelectButton), new
		PropertyMetadata(false));

		public bool Disabled
		{
			get { return (bool)GetValue(DisabledProperty); }
			set { SetValue(DisabledProperty, value); }
		}




		public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontColorSelectButton), new
		PropertyMetadata(new Thickness(1)));

		public Thickness MainBorderThickness
		{
			get { return (Thickness)GetValue(MainBorderThicknessProperty); }
			set { SetValue(MainBorderThicknessProperty, value); }
		}




		public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontColorSelectButton), new
		PropertyMetadata(new CornerRadius(2)));

		public CornerRadius MainBorderCornerRadius
		{
			get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
			set { SetValue(MainBorderCornerRadiusProperty, value); }
		}




		public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

		public Brush MainBorderBrush
		{
			get { return (Brush)GetValue(MainBorderBrushProperty); }
			set { SetValue(MainBorderBrushProperty, value); }
		}




		public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

		public Brush MainBorderBackgroud
		{
			get { return (Brush)GetValue(MainBorderBackgroudProperty); }
			set { SetValue(MainBorderBackgroudProperty, value); }
		}


		public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

		public Brush MainBorderHoverBackgroud
		{
			get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
			set { SetValue(MainBorderHoverBackgroudProperty, value); }
		}


		public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

		public Brush MainBorderDisabledBackgroud
		{
			get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
			set { SetValue(MainBorderDisabledBackgroudProperty, value); }
		}




		public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

		public Brush MainBorderHoverBrush
		{
			get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
			set { SetValue(MainBorderHoverBrushProperty, value); }
		}




		public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontColorSelectButton), new
		PropertyMetadata(28.0));

		public double MainBorderWidth
		{
			get { return (double)GetValue(MainBorderWidthProperty); }
			set { SetValue(MainBorderWidthProperty, value); }
		}



		public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontColorSelectButton), new
		PropertyMetadata(24.0));

		public double MainBorderHeight
		{
			get { return (double)GetValue(MainBorderHeightProperty); }
			set { SetValue(MainBorderHeightProperty, value); }
		}

		private int _borderOutWidth = 14;
		public int BorderOutWidth
		{ 
			get { return _borderOutWidth; }
			set
			{
				_borderOutWidth = value;
				FontAIcon.Width = value;
				// The color bar under the icon is one unit narrower than the icon, and its height
				// is a sixth of that width using integer division: a width of 14 gives a bar 13
				// wide and 2 high.
				ColorRectBorder.Width = value - 1;
				ColorRectBorder.Height = (value - 1) / 6;
			}
		}

		private int _borderOutHeight = 14;
		public int BorderOutHeight
		{
			get { return _borderOutHeight; }
			set
			{
				_borderOutHeight = value;
				FontAIcon.Height = value;
			}
		}

		public static readonly DependencyProperty IconFillProperty = DependencyProperty.Register("IconFill", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.Gray8]));

		public Brush IconFill
		{
			get { return (Brush)GetValue(IconFillProperty); }
			set { SetValue(IconFillProperty, value); }
		}




		public static readonly DependencyProperty IconHoverFillProperty = DependencyProperty.Register("IconHoverFill", typeof(Brush), typeof(FontColorSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.Gray9]));

		public Brush IconHoverFill
		{
			get { return (Brush)GetValue(IconHoverFillProperty); }
			set { SetValue(IconHoverFillProperty, value); }
		} 



		public FontColorSelectButton()
		{
			this.InitializeComponent();
			// Resource references replace the defaults captured in metadata with dynamic lookups
			// of the same keys, so these brushes follow later changes to theme resources. A value
			// set explicitly afterwards replaces the reference. SelectedBrush is not wired this
			// way.
			this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
			this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
			this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
			this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
			this.SetResourceReference(IconFillProperty, BrushKeys.Gray8);
			this.SetResourceReference(IconHoverFillProperty, BrushKeys.Gray9);
			this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);

		}

		/// <summary>
		/// Mirrors IsEnabled into IsEnableHoverChange and into its inverse, Disabled, so both
		/// change whenever the enabled state does.
		/// </summary>
		private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IsEnableHoverChange = this.IsEnabled;
			Disabled = !this.IsEnabled;
		}

		/// <summary>
		/// Creates the popup on first use and opens it against the clicked border; later clicks
		/// reuse the same instance.
		/// </summary>
		private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
		{
			InitPalettePop();
			_palettePop.ShowPopup(sender as Border);

		}

		/// <summary>
		/// BrushKey is assigned first so that SelectedBrush and the popup selection are current
		/// when listeners run. The event is raised even when the chosen key equals the current one,
		/// because only the setter skips duplicates.
		/// </summary>
		private void PalettePop_ColorBorderMouseUp(string brushKey)
		{
			BrushKey = brushKey;
			FontBrushKeyChangedEvent?.Invoke(this, brushKey);
		}

		/// <summary>
		/// The handler is subscribed only once, because the whole block runs only while _palettePop
		/// is null. A null or empty stored key leaves the popup's selection untouched.
		/// </summary>
		private void InitPalettePop()
		{
			if (_palettePop == null)
			{
				_palettePop = new ColorOnlyPopup();
				_palettePop.PlacementTarget = this.MainBorder;
				_palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
				if (!string.IsNullOrEmpty(_brushKey))
				{
					SelectColorBorder(_brushKey);
					_palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
				}
			}
		}

		private void SelectColorBorder(string brushKey)
		{
			_palettePop.SetSelectedColorBorder(brushKey);
		}

		/// <summary>
		/// Re-applies the stored key to the popup's selected swatch; does nothing while the control
		/// is disabled or before the popup has been created.
		/// </summary>
		public void RefreshUI()
		{
			if (this.IsEnabled && _palettePop != null)
			{
				SelectColorBorder(_brushKey);
			}
		}

		/// <summary>
		/// Closes the popup if it was ever created; does nothing before the first click.
		/// </summary>
		public void HidePopup()
		{
			if (_palettePop != null)
			{
				_palettePop.IsOpen = false;
			}
		}

	}
}
