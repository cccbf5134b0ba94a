/*
 * Provides a toolbar that chooses how many block panes to show and a page that lays those panes
 * out in a grid of up to 16 cells. BlockSameBar holds the shared state: row and column counts, the
 * cell-to-block map PositionSameCol, the cell-to-brush map PositionSameColColor and the cache
 * memeoryDataGrid of 16 cell controls. It loads counts and maps from ini_file on construction and
 * raises RadioChanged whenever a preset button or the popup layout selector picks a layout.
 * BlockSameColPage reads that state through the bar it is given, builds or reuses the cells,
 * positions the visible ones and writes both maps back through ini_file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Blocks = Weldalio.Core.Blocks;
using Weldalio.UI;

namespace Product.B2B
{
		/// <summary>
		/// Toolbar with a custom-layout button that opens a layout selector popup, followed by one
		/// button per preset in LayoutInfos.
		/// </summary>
		internal class BlockSameBar : WeakEventUserControl
		{
		public Label StarsSky_button;
		public layoutSelector layout;
		/// <summary>
		/// Cache of the 16 cell controls keyed by cell index, filled by BlockSameColPage and kept
		/// on the bar so later pages reuse the same controls.
		/// </summary>
		public Dictionary<int,FrameworkElement> memeoryDataGrid = null ;
		private Block BlockStockId;
		private List<WeldalioTag> layoutButtons = new List<WeldalioTag>();
		Label right_button = WeldalioIcon.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
		/// <summary>
		/// Order matters: layoutButtons is built in this same order, so an index into this list is
		/// also an index into layoutButtons.
		/// </summary>
		private List<BlockSameTagButtonInfo> LayoutInfos =
		new List<BlockSameTagButtonInfo>()
			{
				new BlockSameTagButtonInfo{Row = 1, Col = 2,  Name = "2图" },
				new BlockSameTagButtonInfo{Row = 2, Col = 2,  Name = "4图"  },
				new BlockSameTagButtonInfo{Row = 2, Col = 3,  Name = "6图"  },
				new BlockSameTagButtonInfo{Row = 3, Col = 3,  Name = "9图"  },
			};
		DockPanel panel = new DockPanel() { LastChildFill = false };
		/// <summary>
		/// Both counts start at 2 and are overwritten in the constructor by the values read from
		/// ini_file.
		/// </summary>
		public int row_count = 2;
		public int col_count = 2;
		System.Windows.Controls.Primitives.Popup popup = new System.Windows.Controls.Primitives.Popup() { StaysOpen = false };
			public event EventHandler layoutchanged;
			/// <summary>
			/// Cell index to block; set to null in the constructor when nothing was saved, which
			/// makes BlockSameColPage build the default layout.
			/// </summary>
			public Dictionary<int, Block> PositionSameCol = new Dictionary<int, Block>();
			public Dictionary<int, string> PositionSameColColor = new Dictionary<int, string>();
			public List<Tuple<int,int>> GroupList = new List<Tuple<int,int>>();
			public WeldalioCustomComboBox block_same_button = new WeldalioCustomComboBox() { NameKey = "Product.Combination", MinWidth = 16 };
			ComboBox Combox = new ComboBox() { VerticalAlignment = VerticalAlignment.Stretch ,Name = "Custom_ComboBox"};
			public delegate void BarEventHandler(object sender, FavoriteEventArgs e);   //声明委托类型
			/// <summary>
			/// Raised with BlockSameColByTitle and Blocks.bad whenever the layout choice changes.
			/// </summary>
			public BarEventHandler RadioChanged;    //声明委托类型的对象

		public WeldalioTag weldalioTag = new WeldalioTag();
			public BlockSameBar()
			{
				panel.SetBackgroundKey(BrushKeys.BackgroundF2);
				// The custom-layout button replaces the field's initial instance.
				weldalioTag = AddStockSameRadioButton();
				weldalioTag.Click += (sender, e) =>
				{
					// The selector and its popup are created on the first click only; later clicks
					// reuse them.
					if (layout == null)
					{
						layout = new layoutSelector(false, 4);

						layout.layoutchanged += (o, e2) =>
						{
							col_count = layout.layout.col;
							row_count = layout.layout.row;
							// A selected layout of 2 rows by 3 columns matches the "6图" preset and
							// checks its button; a layout matching no preset, such as 3 rows by 2
							// columns, checks the custom-layout button instead.
							var ret1 = LayoutInfos.FirstOrDefault(info => info.Col == col_count && info.Row == row_count);
							int index = ret1 == null ? -1 : LayoutInfos.IndexOf(ret1);
							if (index >= 0 && index < layoutButtons.Count)
							{
								layoutButtons[index].IsChecked = true;
							}
							else
							{
								weldalioTag.IsChecked = true;
							}

							if (RadioChanged != null)
							{
								RadioChanged(this, new FavoriteEventArgs { type = FavoriteCommand.BlockSameColByTitle, block = Blocks.bad });
							}
							popup.IsOpen = false;
						};
						popup.Child = layout;
						if (RadioChanged != null)
						{
							RadioChanged(this, new FavoriteEventArgs { type = FavoriteCommand.BlockSameColByTitle, block = Blocks.bad });
						}

						popup.PlacementTarget = block_same_button;
						popup.Placement =  System.Windows.Controls.Primitives.PlacementMode.Bottom;

					}
				// Before each opening, the selector is set to the current rows and columns so it
				// shows the active layout.
				layout.layout = new layoutInfo(row_count, col_count);
					popup.IsOpen = true;
				};

				panel.Children.Add(weldalioTag);


				int positioncol = Weldalio.Sdk.ini_file.GetPositionColOrRow("Col");
				int positionrow = Weldalio.Sdk.ini_file.GetPositionColOrRow("Row");
				Dictionary<int, Block> PositionBlock = Weldalio.Sdk.ini_file.GetPositionBlock();
				Dictionary<int, string> PositionColor = Weldalio.Sdk.ini_file.GetPositionColor();
				// ini_file returns -1 when no count was saved, which falls back to 2.
				row_count = positionrow == -1 ? 2 : positionrow;
				col_count = positioncol == -1 ? 2 : positioncol;
				PositionSameCol = (PositionBlock == null || PositionBlock.Count == 0) ? null: PositionBlock;
				PositionSameColColor = PositionColor;
				foreach (BlockSameTagButtonInfo info in LayoutInfos)
				{
					// Each preset button carries its BlockSameTagButtonInfo in Tag, which
					// HandleChangeLayout reads back on click.
					WeldalioTag button = new WeldalioTag() {Margin = new Thickness(5,3,5,3),Padding = new Thickness(7,0,7,0),  Name = "WatchRadio", Tag = info };
					button.Content = info.Name;
					// The current row and column are compared with each preset, so the matching
					// preset button starts out checked.
					if (info.Col == col_count && info.Row == row_count)
					{
						button.IsChecked = true;
					}
					layoutButtons.Add(button);
					button.Click += HandleChangeLayout;
					panel.Children.Add(button);
				}
				base.Content = panel;

			}

			/// <summary>
			/// Copies the clicked preset's rows and columns into the bar and raises RadioChanged;
			/// rebuilding the grid is left to its handlers.
			/// </summary>
			private void HandleChangeLayout(object obj, EventArgs e)
			{
				WeldalioTag button = obj as WeldalioTag;
				if (button != null)
				{
					BlockSameTagButtonInfo info = button.Tag as BlockSameTagButtonInfo;

					row_count = info.Row;
					col_count = info.Col;

					if (RadioChanged != null)
					{
						RadioChanged(this, new FavoriteEventArgs { type = FavoriteCommand.BlockSameColByTitle, block = Blocks.bad });
					}
				}
			}
			/// <summary>
			/// Builds the custom-layout button around the block_same_button combo box; checking it
			/// sets BlockStockId to Blocks.bad.
			/// </summary>
			public WeldalioTag AddStockSameRadioButton()
			{
				WeldalioTag radio_button = new WeldalioTag()
				{
					Content = block_same_button,
					Name = "StockSame",
					Margin = new Thickness(5, 3, 5, 3),
					Padding = new Thickness(7, 0, 0, 0),
					IsChecked = false,
				};
				radio_button.Checked += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
					{
					BlockStockId = Blocks.bad;
				
					});
				return radio_button;
			}

		}

		/// <summary>
		/// Placeholder for cells beyond the current row-by-column count, so memeoryDataGrid always
		/// holds 16 entries.
		/// </summary>
		public class EmptyBlockCol : UserControl
		{
			public EmptyBlockCol()
			{ }
		}
		/// <summary>
		/// Shows up to 16 block cells in a grid sized by rows and columns, using the bar's cell
		/// cache and position maps.
		/// </summary>
		internal class BlockSameColPage : UserControl, Weldalio.Sdk.ModuleModel.ISetRowCol
		{
			BlockSameBar bar;
			Grid grid;
			SingleBlockColWidget selected_grid;
			public BlockSameColPage(int col, int row, BlockSameBar _bar)
			{
				bar = _bar;

				SetRowAndCol(col, row);
				Content = grid;


			}
			public void SetRowAndCol(int Col, int Row)
			{
				create_globalpage(Col, Row, bar);
			}
			/// <summary>
			/// Keeps one selected cell: the clicked widget moves into the InLayout group and the
			/// previously selected one is moved to NoGroup.
			/// </summary>
			void handle_preview_singleblock_mouse_down(object sender, System.Windows.Input.MouseButtonEventArgs e)
			{
				var blockColWidget = sender as SingleBlockColWidget;
				if (blockColWidget != null)
				{
					if (selected_grid == null || selected_grid != blockColWidget)
					{
						if (selected_grid != null)
						{
							selected_grid.set_group_type(WidgetGroups.NoGroup);
						}
						blockColWidget.set_group_type(WidgetGroups.InLayout);
						selected_grid = blockColWidget;
					}
				}
			}

			private void create_globalpage(int col, int row, BlockSameBar bar)
			{
				try
				{

					int count = 0;
					// Number of visible cells, e.g. 3 columns by 2 rows gives 6.
					count = col * row;

					// On first use, cells 0 to count-1 become real block widgets and the rest
					// placeholders; for 2 by 2 that is 4 widgets and 12 placeholders, with cell 0
					// selected.
					if (bar.memeoryDataGrid == null || bar.memeoryDataGrid.Count == 0)
					{
						bar.memeoryDataGrid = new Dictionary<int, FrameworkElement>();
						for (int i = 0; i < 16; ++i)
						{
							if (i + 1 > count)
							{
								bar.memeoryDataGrid[i] = new EmptyBlockCol() as FrameworkElement; continue;
							}
							var item = new SingleBlockColWidget(bar, Blocks.bad, i);
							if (i == 0)
							{
								selected_grid = item;
								selected_grid.set_group_type(WidgetGroups.InLayout);
							}
							item.PreviewMouseDown += handle_preview_singleblock_mouse_down;
							bar.memeoryDataGrid[i] = item as FrameworkElement;
						}
					}

					// The grid is created once with all 16 cached cells as children; a later call
					// with unchanged rows and columns returns here without changes.
					if (grid == null)
					{
						grid = new Grid();
						for (int i = 0; i < 16; i++)
						{
							grid.Children.Add(bar.memeoryDataGrid[i]);

						}
						grid.SetBackgroundKey("PalleteBrush.Background.B1");
					}
					else
						if (row == grid.RowDefinitions.Count && col == grid.ColumnDefinitions.Count)
					{
						return;
					}


					controls_helper.set_grid_column_row(grid, col, row);
					Dictionary<int, Block> queryDic = bar.PositionSameCol;
					if (queryDic != null && queryDic.Count > 0)
					{
						// With no saved colors, all 16 cells get the Module brush key and that map
						// is saved before cells are styled.
						if ((bar.PositionSameColColor == null) || (bar.PositionSameColColor.Count == 0))
						{
							bar.PositionSameColColor = new Dictionary<int, string>();
							for (int i = 0; i < 16; ++i)
							{
								bar.PositionSameColColor[i] = BrushKeys.Module;
							}
							ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);
						}
						for (int i = 0; i < bar.memeoryDataGrid.Count; i++)
						{
							try
							{
								// Cells at or beyond count are collapsed rather than removed, so
								// they can be shown again when the layout grows.
								if (i + 1 > count)
								{
									bar.memeoryDataGrid[i].Visibility = Visibility.Collapsed; continue;
								}
								// The saved key is split by the column count: with 3 columns, key
								// 5 gives m_col 1 (used as the row) and m_row 2 (used as the
								// column).
								int m_col = queryDic.ElementAt(i).Key / col;
								int m_row = queryDic.ElementAt(i).Key % col;
								var grid_widget = bar.memeoryDataGrid[i];
								// A placeholder that now falls inside the visible range is swapped
								// for a new block widget in both the grid and the cache.
								if (grid_widget is EmptyBlockCol)
								{
									grid.Children.Remove(grid_widget);
									var wid_to_add = new SingleBlockColWidget(bar, Blocks.bad, i);
									wid_to_add.PreviewMouseDown += handle_preview_singleblock_mouse_down;
									bar.memeoryDataGrid[i] = wid_to_add;
									bar.memeoryDataGrid[i].Visibility = Visibility.Visible;

									grid_widget = wid_to_add;
									grid.Children.Add(wid_to_add);
								}
								Grid.SetColumn(grid_widget, m_row);
								Grid.SetRow(grid_widget, m_col);
								(grid_widget as IIndexSettable).index = i;
								(grid_widget as IBlockSettable).block = new Block { id = queryDic[i].id, name = queryDic[i].name };
								var brush = Theme.ResourceBrush(bar.PositionSameColColor.ElementAt(i).Value);
								// A brush key that resolves to no brush is replaced by the Module
								// key in both the map and the cell.
								if ((bar.PositionSameColColor == null) || (bar.PositionSameColColor.Count == 0) || (brush == null))
								{
									bar.PositionSameColColor[i] = BrushKeys.Module;
									(grid_widget as IColorSettable).BrusheKey = BrushKeys.Module;
								}
								else
								{
									(grid_widget as IColorSettable).BrusheKey = bar.PositionSameColColor.ElementAt(i).Value;
								}
								grid_widget.Visibility = System.Windows.Visibility.Visible;
							}
							catch
							{
							}
						}
					}
					else
					{
						// Without saved positions, a default layout is built: cell 0 shows
						// my_favourite and later cells take blocks from BlockStockManager's list
						// in order.
						bar.PositionSameCol = new Dictionary<int, Block>();
						bar.PositionSameColColor = new Dictionary<int, string>();
						for (int k = 0; k < 16; ++k)
						{
							bar.PositionSameColColor[k] = BrushKeys.Module;

						}
						bar.PositionSameCol[0] = Blocks.my_favourite;
						var item1 = bar.memeoryDataGrid[0];

						(item1 as IBlockSettable).block = Blocks.my_favourite;
						(item1 as IIndexSettable).index = 0;
						Grid.SetColumn(item1, 0);
						Grid.SetRow(item1, 0);
						List<BlockStockSubItem> stocks = BlockStockManager.current.GetBlockList();

						for (int i = 0; i < bar.memeoryDataGrid.Count - 1; i++)
						{
							// Cell i+1 is placed by the same split: with 3 columns, cell 5 lands
							// at row 1, column 2.
							int m_col = (i + 1) / col;
							int m_row = (i + 1) % col;
							Block bk = Blocks.bad;
							try
							{
								// Cells beyond the length of the block list get Blocks.bad.
								if (i + 1 > stocks.Count)
								{
									bk = Blocks.bad;
								}
								else
								{
									bk = new Block { id = stocks[i].id, name = stocks[i].name };
								}
								var item2 = bar.memeoryDataGrid[i + 1];

								Grid.SetColumn(item2, m_row);
								Grid.SetRow(item2, m_col);
								// Only cells below count are shown and get their block and index;
								// the block is still recorded in PositionSameCol for every cell.
								if (i + 1 >= count)
								{
									item2.Visibility = System.Windows.Visibility.Collapsed;
								}
								else
								{
									item2.Visibility = System.Windows.Visibility.Visible;
									(item2 as IBlockSettable).block = bk;
									(item2 as IIndexSettable).index = i + 1;
								}
							}
							catch
							{

							}
							bar.PositionSameCol[i + 1] = bk;

						}
						// Cells past the visible count are recorded as Blocks.bad.
						for (int i = col * row; i < 16; ++i)
						{
							bar.PositionSameCol[i] = Blocks.bad;
						}
					}
					// Both maps are saved under the bar's current row and column counts; any
					// exception inside the method ends it without reaching the caller.
					ini_file.CreatePositionXml(bar.row_count, bar.col_count, bar.PositionSameCol);
					ini_file.CreatePositionColorXml(bar.row_count, bar.col_count, bar.PositionSameColColor);
			
				}
				catch (Exception ex)
				{ }
				
			}
		}
}
