/*
 * A toolbar-style button that shows a font size and opens a popup list for choosing another.
 * TextFontSize holds the size and writes it as text into the button and, once the popup exists,
 * into the list's SelectedValue. The popup is built lazily on the first mouse-up and seeded with
 * the current size. Its SelectionChanged is routed to FontSizeLB_SelectionChanged, which parses
 * the chosen value and raises FontSizeChangedEvent. The other dependency properties hold border
 * sizes and brushes, with the brushes tied to theme resources in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
	/// <summary>
	/// FontSizeSelectButton.xaml 的交互逻辑
	/// </summary>
	public partial class FontSizeSelectButton : UserControl
	{
		/// <summary>
		/// Null until the first click; InitFontSizePopup creates it, and every other use is either
		/// guarded or reached only after that call.
		/// </summary>
		private FontSizeSelectPopup _fontPopup;
		public event Action<FontSizeSelectButton, double> FontSizeChangedEvent;


		/// <summary>
		/// The initial 14 is stored without running the setter, so nothing is written to FontSizeTB
		/// for it, and assigning 14 later is skipped as unchanged.
		/// </summary>
		private double _textFontSize = 14;
		public double TextFontSize
		{
			get
			{
				return _textFontSize;
			}
			set
			{
				// NaN and a repeat of the current size are ignored. Once the popup exists,
				// changing SelectedValue can select a different list item and raise
				// SelectionChanged, so a size change made in code may also raise
				// FontSizeChangedEvent.
				if (value != _textFontSize && !double.IsNaN(value))
				{
					_textFontSize = value;
					// The list is matched by string, so a size of 12.0 is written as "12".
					FontSizeTB.Text = value.ToString();
					if (_fontPopup != null)
					{
						_fontPopup.FontSizeLB.SelectedValue = value.ToString();
					}
				}
			}
		}



		public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontSizeSelectButton),
   new FrameworkPropertyMetadata(true));

		public bool IsEnableHoverChange
		{
			get { return (bool)GetValue(IsEnableHoverChangeProperty); }
			set { SetValue(IsEnableHoverChangeProperty, value); }
		}



		public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(FontSizeSelectButton), new
		PropertyMetadata(false));

		public bool Disabled
		{
			get { return (bool)GetValue(DisabledProperty); }
			set { SetValue(DisabledProperty, value); }
		}




		public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontSizeSelectButton), new
		PropertyMetadata(new Thickness(1)));

		public Thickness MainBorderThickness
		{
			get { return (Thickness)GetValue(MainBorderThicknessProperty); }
			set { SetValue(MainBorderThicknessProperty, value); }
		}




		public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontSizeSelectButton), new
		PropertyMetadata(new CornerRadius(2)));

		public CornerRadius MainBorderCornerRadius
		{
			get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
			set { SetValue(MainBorderCornerRadiusProperty, value); }
		}




		public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontSizeSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

		public Brush MainBorderBrush
		{
			get { return (Brush)GetValue(MainBorderBrushProperty); }
			set { SetValue(MainBorderBrushProperty, value); }
		}




		public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

		public Brush MainBorderBackgroud
		{
			get { return (Brush)GetValue(MainBorderBackgroudProperty); }
			set { SetValue(MainBorderBackgroudProperty, value); }
		}


		public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

		public Brush MainBorderHoverBackgroud
		{
			get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
			set { SetValue(MainBorderHoverBackgroudProperty, value); }
		}


		public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

		public Brush MainBorderDisabledBackgroud
		{
			get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
			set { SetValue(MainBorderDisabledBackgroudProperty, value); }
		}




		public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontSizeSelectButton), new
		PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

		public Brush MainBorderHoverBrush
		{
			get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
			set { SetValue(MainBorderHoverBrushProperty, value); }
		}




		public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontSizeSelectButton), new
		PropertyMetadata(28.0));

		public double MainBorderWidth
		{
			get { return (double)GetValue(MainBorderWidthProperty); }
			set { SetValue(MainBorderWidthProperty, value); }
		}



		public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontSizeSelectButton), new
		PropertyMetadata(24.0));

		public double MainBorderHeight
		{
			get { return (double)GetValue(MainBorderHeightProperty); }
			set { SetValue(MainBorderHeightProperty, value); }
		}



		public FontSizeSelectButton()
		{
			this.InitializeComponent();
			// These brushes track theme resources by key instead of the defaults captured in
			// metadata; this button has no icon brushes to wire.
			this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
			this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
			this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
			this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
			this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
		}

		/// <summary>
		/// Runs for selections in the popup list. A null SelectedValue, or text that does not parse
		/// as a double, is ignored. Otherwise "16" becomes 16, is shown in FontSizeTB and is raised
		/// through FontSizeChangedEvent.
		/// </summary>
		private void FontSizeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

			if (_fontPopup.FontSizeLB.SelectedValue != null && double.TryParse(_fontPopup.FontSizeLB.SelectedValue.ToString(), out double size))
			{
				FontSizeTB.Text = size.ToString();
				FontSizeChangedEvent?.Invoke(this, size);
			}

		}

		/// <summary>
		/// Mirrors IsEnabled into IsEnableHoverChange and into its inverse, Disabled.
		/// </summary>
		private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			IsEnableHoverChange = this.IsEnabled;
			Disabled = !this.IsEnabled;
		}

		/// <summary>
		/// Builds the popup on the first click, then opens it against MainBorder each time, reusing
		/// the same instance.
		/// </summary>
		private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_fontPopup == null)
			{
				InitFontSizePopup();
			}

			_fontPopup.ShowFontSizeSelectPopup(this.MainBorder);
		}

		/// <summary>
		/// SelectedValue is seeded before the handler is attached, so this first sync raises no
		/// FontSizeChangedEvent.
		/// </summary>
		private void InitFontSizePopup()
		{
			_fontPopup = new FontSizeSelectPopup();
			_fontPopup.PlacementTarget = this.MainBorder;
			_fontPopup.FontSizeLB.SelectedValue = TextFontSize.ToString();
			_fontPopup.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
		}

		public void RefreshUI()
		{
		}


		/// <summary>
		/// Closes the popup if one was created; before the first click there is nothing to close.
		/// </summary>
		public void HidePopup()
		{
			if (_fontPopup != null)
			{
				_fontPopup.IsOpen = false;
			}

		}
	}
}
