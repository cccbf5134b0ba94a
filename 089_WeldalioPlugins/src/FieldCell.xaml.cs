/*
 * Pairs a view model that holds a field's name, value and QuoteField with a user control that
 * exposes the same three as dependency properties, plus an Orientation and a Security. The view
 * model raises a change notification on every set, so bindings to it, such as those FieldGrid
 * creates for default cells, follow each assignment. The control's code only registers properties
 * and loads its component; it has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// View model for one cell; each setter assigns and then raises OnPropertyChanged with the
    /// property's name, even when the new value equals the old one.
    /// </summary>
    public class FieldCellViewModel : ViewModeBase, IFieldCellViewModel
    {
        private string fieldName;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; OnPropertyChanged("FieldName"); }
        }

        private object fieldValue;

        public object FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; OnPropertyChanged("FieldValue"); }
        }

        private Weldalio.Core.QuoteField field;

        public Weldalio.Core.QuoteField Field
        {
            get { return field; }
            set { field = value; OnPropertyChanged("Field"); }
        }
    }
    /// <summary>
    /// FieldCell.xaml 的交互逻辑
    /// </summary>
    public partial class FieldCell : UserControl
    {
        public FieldCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string, so an unbound cell reads an empty name rather than null.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName),
                typeof(string),
                typeof(FieldCell),
                new PropertyMetadata(string.Empty));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public static readonly DependencyProperty FieldValueProperty =
            DependencyProperty.Register(nameof(FieldValue),
                typeof(object),
                typeof(FieldCell), new PropertyMetadata(null));
        public object FieldValue
        {
            get { return GetValue(FieldValueProperty); }
            set { SetValue(FieldValueProperty, value); }
        }

        /// <summary>
        /// Defaults to QuoteFields.zero until a binding supplies a field.
        /// </summary>
        public static readonly DependencyProperty FieldProperty =
            DependencyProperty.Register(nameof(Field),
                typeof(Weldalio.Core.QuoteField),
                typeof(FieldCell), new PropertyMetadata(Weldalio.Core.QuoteFields.zero));
        public Weldalio.Core.QuoteField Field
        {
            get { return (Weldalio.Core.QuoteField)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }

        /// <summary>
        /// Defaults to Horizontal; FieldGrid binds this to its own ItemOrientation for the cells it
        /// creates.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation),
                typeof(Orientation),
                typeof(FieldCell),
                new PropertyMetadata(Orientation.Horizontal));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Defaults to Security.BadSecurity until a binding, such as FieldGrid's Security binding,
        /// supplies one.
        /// </summary>
        public static readonly DependencyProperty SecurityProperty =
            DependencyProperty.Register(nameof(Security),
                typeof(Weldalio.Core.Security),
                typeof(FieldCell),
                new PropertyMetadata(Weldalio.Core.Security.BadSecurity));

        public Weldalio.Core.Security Security
        {
            get { return (Weldalio.Core.Security)GetValue(SecurityProperty); }
            set { SetValue(SecurityProperty, value); }
        }
    }
}
