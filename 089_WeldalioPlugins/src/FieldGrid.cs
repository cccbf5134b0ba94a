/*
 * Lays out any item collection in a Grid, one child per item, recomputing row and column
 * definitions whenever the source, template, fill orientation or row and column counts change.
 * Each of those changes, and every CollectionChanged event from an observable source, runs a full
 * Rebuild that discards all children and recreates them, so no per-child state survives. Children
 * come from ItemTemplate when set, otherwise from a FieldCell bound one-way to the item's
 * FieldName, FieldValue and Field and to this grid's ItemOrientation and Security. Security and
 * ItemOrientation reach existing cells through those bindings, not by rebuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Weldalio.Plugins
{
    public class FieldGrid : Grid
    {
        /// <summary>
        /// Changes go to OnItemsSourceChanged, which moves the CollectionChanged subscription and
        /// rebuilds; the default is an empty list, which Rebuild treats as nothing to show.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(FieldGrid),
                new PropertyMetadata(new List<IFieldCellViewModel>(), OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Null by default, so CreateChildFor falls back to FieldCell; setting or clearing it
        /// rebuilds all children.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
                nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(FieldGrid),
                new PropertyMetadata(null, OnLayoutAffectingChanged));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Fill direction: Vertical, the default, fills down each column first and Horizontal fills
        /// across each row first; it also picks which dimension grows when Rows times Columns is
        /// too small.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                nameof(Orientation),
                typeof(Orientation),
                typeof(FieldGrid),
                new PropertyMetadata(Orientation.Vertical, OnLayoutAffectingChanged));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(
                nameof(Rows),
                typeof(int),
                typeof(FieldGrid),
                new PropertyMetadata(0, OnLayoutAffectingChanged));

        /// <summary>
        /// Zero means unconstrained. The setter clamps negatives to 0, but values set by binding,
        /// style or SetValue skip the CLR setter, which is why Rebuild tests rows &lt;= 0.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, Math.Max(0, value)); }
        }

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(
                nameof(Columns),
                typeof(int),
                typeof(FieldGrid),
                new PropertyMetadata(0, OnLayoutAffectingChanged));

        /// <summary>
        /// Same rule as Rows, for the column count.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, Math.Max(0, value)); }
        }

        /// <summary>
        /// Has no change callback: cells pick up a new Security through their own binding, so no
        /// rebuild is needed.
        /// </summary>
        public static readonly DependencyProperty SecurityProperty =
            DependencyProperty.Register(
                nameof(Security),
                typeof(Weldalio.Core.Security),
                typeof(FieldGrid),
                new PropertyMetadata(Weldalio.Core.Security.BadSecurity));

        public Weldalio.Core.Security Security
        {
            get { return (Weldalio.Core.Security)GetValue(SecurityProperty); }
            set { SetValue(SecurityProperty, value); }
        }

        /// <summary>
        /// Like Security, reaches existing cells by binding and does not trigger a rebuild.
        /// </summary>
        public static readonly DependencyProperty ItemOrientationProperty =
            DependencyProperty.Register(
                nameof(ItemOrientation),
                typeof(Orientation),
                typeof(FieldGrid),
                new PropertyMetadata(Orientation.Horizontal));

        public Orientation ItemOrientation
        {
            get { return (Orientation)GetValue(ItemOrientationProperty); }
            set { SetValue(ItemOrientationProperty, value); }
        }

        /// <summary>
        /// Unhooks the previous observable source before hooking the new one, so an old collection
        /// stops rebuilding this grid and no longer holds a reference to it; a source that is not
        /// observable is laid out only when set.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fieldGrid = (FieldGrid)d;
            if (fieldGrid._observable != null)
            {
                fieldGrid._observable.CollectionChanged -= fieldGrid.OnCollectionChanged;
                fieldGrid._observable = null;
            }

            if (e.NewValue is INotifyCollectionChanged observable)
            {
                fieldGrid._observable = observable;
                observable.CollectionChanged += fieldGrid.OnCollectionChanged;
            }

            fieldGrid.Rebuild();
        }

        private static void OnLayoutAffectingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldGrid)d).Rebuild();
        }

        /// <summary>
        /// The source currently subscribed to, kept so the handler can be removed when ItemsSource
        /// changes.
        /// </summary>
        private INotifyCollectionChanged _observable;
        /// <summary>
        /// Any change, whether add, remove, move or reset, triggers a full rebuild rather than an
        /// incremental update.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        /// <summary>
        /// Clears children and definitions first, so a null or empty source leaves an empty grid.
        /// </summary>
        private void Rebuild()
        {
            this.Children.Clear();
            this.RowDefinitions.Clear();
            this.ColumnDefinitions.Clear();

            if (this.ItemsSource == null) return;
            // Materialize so we can index + count
            var items = this.ItemsSource.Cast<object>().ToList();
            if (items.Count == 0) return;

            // Example with 7 items: with no limits, cols = ceil(sqrt 7) = 3 and rows = ceil(7/3) =
            // 3; with only Columns = 2, rows = 4; with Rows = 2 and Columns = 2, Horizontal grows
            // rows to ceil(7/2) = 4 while Vertical grows cols to 4.
            int rows = this.Rows;
            int cols = this.Columns;

            // ---- Compute grid dimensions ----
            if (rows <= 0 && cols <= 0)
            {
                // no constraints  -> nicest square
                cols = (int)Math.Ceiling(Math.Sqrt(items.Count));
                // With at least one item, cols is at least 1 here, so the later i / cols and i %
                // cols never divide by zero.
                rows = (int)Math.Ceiling(items.Count / (double)cols);
            }
            else if (rows <= 0)
            {
                rows = (int)Math.Ceiling(items.Count / (double)Math.Max(1, cols));
            }
            else if (cols <= 0)
            {
                cols = (int)Math.Ceiling(items.Count / (double)Math.Max(1, rows));
            }
            else if ((long)rows * cols < items.Count)
            {
                // Both set but too small: grow the dimension along the fill direction.
                if (this.Orientation == Orientation.Horizontal)
                    rows = (int)Math.Ceiling(items.Count / (double)cols);
                else
                    cols = (int)Math.Ceiling(items.Count / (double)rows);
            }

            // ---- Create row + column definitions ----
            for (int r = 0; r < rows; r++)
            {
                // Rows size to their content.
                this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            for (int c = 0; c < cols; c++)
            {
                // Columns share the width equally, one star each.
                this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            // ---- Create and place children ----
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var child = CreateChildFor(item);
                // A template whose root is not a FrameworkElement yields null; that item is
                // skipped, but its index still reserves a position, leaving a gap.
                if (child == null) continue;

                // Element index in the grid
                int row, col;
                // When both Rows and Columns are set and too small for the items, the dimension
                // along the fill direction was grown above, so every position has a definition.
                if (this.Orientation == Orientation.Horizontal)
                {
                    // Fill left->right, then next row
                    row = i / cols;
                    // Example, Horizontal with cols = 3: item 5 goes to row 1, column 2.
                    col = i % cols;
                }
                else
                {
                    // Fill top->bottom, then next column
                    row = i % rows;
                    // Example, Vertical with rows = 3: item 5 goes to row 2, column 1.
                    col = i / rows;
                }

                Grid.SetRow(child, row);
                Grid.SetColumn(child, col);
                this.Children.Add(child);
            }
        }

        /// <summary>
        /// Builds the visual for one item, from the template when one is set, otherwise a bound
        /// FieldCell.
        /// </summary>
        private FrameworkElement CreateChildFor(object item)
        {
            // If user provided ItemTemplate, use it
            if (this.ItemTemplate != null)
            {
                // LoadContent creates a fresh element tree on each call, so each item gets its own
                // instance with the item as its DataContext.
                var content = this.ItemTemplate.LoadContent() as FrameworkElement;
                if (content != null)
                {
                    content.DataContext = item;
                    return content;
                }
                return null;
            }

            // Use the default FieldCell control and bind from item properties
            var cell = new FieldCell();
            // Item bindings use the item itself as Source, so they need properties named as in
            // IFieldCellViewModel but not the interface; an item lacking them leaves the cell's
            // defaults in place.
            cell.SetBinding(FieldCell.FieldNameProperty,new Binding(nameof(IFieldCellViewModel.FieldName))
            {
                Source = item,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cell.SetBinding(FieldCell.FieldValueProperty, new Binding(nameof(IFieldCellViewModel.FieldValue))
            {
                Source = item,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cell.SetBinding(FieldCell.FieldProperty, new Binding(nameof(IFieldCellViewModel.Field))
            {
                Source = item,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            // These two bind to this grid, so changing ItemOrientation or Security updates
            // existing cells without a rebuild.
            cell.SetBinding(FieldCell.OrientationProperty, new Binding(nameof(FieldGrid.ItemOrientation))
            {
                Source = this,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            cell.SetBinding(FieldCell.SecurityProperty, new Binding(nameof(FieldGrid.Security))
            {
                Source = this,
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            return cell;
        }
    }
}
