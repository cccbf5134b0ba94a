using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalvoLin.Abstractions;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace GalvoLin.Applications
{
    /// <summary>
    /// Charts laid out in a grid of columns by rows, in the order given, each in a bordered cell,
    /// CellMargin apart; charts beyond the grid's cells are hidden.
    /// </summary>
    public class RectInteractionGroup : Grid
    {
        private readonly List<Border> _cells;
        private GridLength _cellMargin = new GridLength(0);
        private Thickness _cellBorderThickness = new Thickness(1);

        /// <param name="parent">The group this one is laid out in, or null for a top-level group.</param>
        public RectInteractionGroup(RectInteractionGroup parent, int columns, int rows, params Chart[] containers)
        {
            ParentGroup = parent;
            Containers = (containers ?? new Chart[0]).ToList();
            _cells = Containers.Select(it =>
            {
                var cell = new Border { Child = it, BorderThickness = _cellBorderThickness };
                cell.SetBorderBrushKey(BrushKeys.ContainerBorder);
                return cell;
            }).ToList();
            Columns = Math.Max(1, columns);
            Rows = Math.Max(1, rows);
            ResetLayout();
        }

        public RectInteractionGroup ParentGroup { get; }

        public IReadOnlyList<Chart> Containers { get; }

        public int Columns { get; private set; }

        public int Rows { get; private set; }

        public GridLength CellMargin
        {
            get => _cellMargin;
            set
            {
                _cellMargin = value;
                ResetLayout();
            }
        }

        public Thickness CellBorderThickness
        {
            get => _cellBorderThickness;
            set
            {
                _cellBorderThickness = value;
                foreach (var cell in _cells)
                    cell.BorderThickness = value;
            }
        }

        public void Resize(int columns, int rows)
        {
            Columns = Math.Max(1, columns);
            Rows = Math.Max(1, rows);
            ResetLayout();
        }

        /// <summary>
        /// Shows the charts that have a cell and hides the rest; gives the shown ones.
        /// </summary>
        public List<Chart> ResetVisibility()
        {
            var visible = new List<Chart>();
            for (int i = 0; i < _cells.Count; i++)
            {
                bool shown = i < Columns * Rows;
                _cells[i].Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
                if (shown)
                    visible.Add(Containers[i]);
            }
            return visible;
        }

        /// <summary>
        /// Rebuilds the grid: equal columns and rows with CellMargin between them, chart i in
        /// column i % Columns and row i / Columns.
        /// </summary>
        public void ResetLayout()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();
            for (int c = 0; c < Columns; c++)
            {
                if (c > 0)
                    ColumnDefinitions.Add(new ColumnDefinition { Width = _cellMargin });
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            for (int r = 0; r < Rows; r++)
            {
                if (r > 0)
                    RowDefinitions.Add(new RowDefinition { Height = _cellMargin });
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < _cells.Count; i++)
            {
                int index = Math.Min(i, Columns * Rows - 1);
                SetColumn(_cells[i], index % Columns * 2);
                SetRow(_cells[i], index / Columns * 2);
                Children.Add(_cells[i]);
            }
            ResetVisibility();
        }
    }
}
