/*
 * Lets the user reorder strategy rows by dragging them inside a panel whose first child is a
 * ScrollViewer holding the row StackPanel and whose optional second child acts as the drop target
 * below the list. A left press on a row captures the mouse and records that row. Each move past an
 * 8-pixel threshold drags a ghost popup under the cursor and places a thin separator popup at the
 * top of the hovered row. Release resolves a target, moves the dragged element within the row list
 * and, if it moved, sends the new block id order to BlockStockManager. A press on a WeldalioTag
 * never moves anything; dragging one shows a tip on release instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;
using Microsoft.Xaml.Behaviors;

namespace Weldalio.Widgets {
	public class BlockStrategyDrag : Behavior<StackPanel> {
		/// <summary>
		/// Press position in AssociatedObject coordinates; moves compare their Y to it for the
		/// start threshold, and release compares to it to pick the drop direction.
		/// </summary>
		private Point MouseDownPoint;
		/// <summary>
		/// Set when a WeldalioTag is dragged past the threshold; the next release shows the tip
		/// instead of reordering and clears it.
		/// </summary>
		private bool IsShowTip;
		/// <summary>
		/// Height of the last resolved drop row, used in the separator visibility check in
		/// mouse_move.
		/// </summary>
		private int row_height;
		/// <summary>
		/// Drop target chosen on release, either a StrategyItem from the list or the panel's second
		/// child; reset at each release and also read by GetChildrenIndexByPosition.
		/// </summary>
		private object targetItem;
		/// <summary>
		/// Drop indicator popup; GetChildrenIndexByPosition also uses the top of its
		/// PlacementRectangle as a reference point.
		/// </summary>
		private Popup m_seperator = new Popup();
		private TextBlock index_text = new TextBlock() {
			Padding = new Thickness(10, 0, 6, 0),
		};
		private TextBlock code_text = new TextBlock() {
			Padding = new Thickness(6, 0, 6, 0),
		};
		private TextBlock name_text = new TextBlock() {
			Padding = new Thickness(6, 0, 6, 0),
		};
		/// <summary>
		/// Ghost shown in the drag popup, sized like the grabbed row.
		/// </summary>
		private Label m_label = new Label();
		/// <summary>
		/// Index of the grabbed row in the row list, or -1 before any row is grabbed; release
		/// reorders only when it is not -1.
		/// </summary>
		private int hitIndex = -1;
		/** 是否需要显示错误提示的弹窗 */
		public bool IsNeedShowTip = true;
		/// <summary>
		/// Gates mouse_move; a press on a tag or row sets it, and a completed release clears it.
		/// </summary>
		private bool _mouse_down;
		private bool isDragging;
		private Popup _popup;
		/// <summary>
		/// Row grabbed on press; release reuses it for the row under the drop point and then clears
		/// it.
		/// </summary>
		private StrategyItem find_row;
		private object draggedItem;
		private int ItemHeight;
		private int dragindex;
		private int targetIndex;
		private UIElement last_row;
		private StackPanel ListSItems;
		private BlockStrategyHelperBarWidget parent_module;
		private Cursor old_cursor;
		private Point LastLinePoint;
		/// <summary>
		/// Becomes true once a move hovers over a row other than the grabbed one; release reorders
		/// only while it is true and clears it after a move.
		/// </summary>
		private bool is_can_change;
		/// <summary>
		/// Set at the end of each completed release; until then GetAfterDragBlockIDList returns an
		/// empty list.
		/// </summary>
		private bool isDragged;

		private Popup popup {
			get { return this._popup; }
			set { this._popup = value; }
		}

		/// <summary>
		/// obj is expected to be the owning BlockStrategyHelperBarWidget, because each press calls
		/// IsModifyMode on it. The rest builds the ghost label from three text blocks in a
		/// DockPanel, plus the 3-pixel separator line.
		/// </summary>
		public BlockStrategyDrag(object obj) {
			parent_module = obj as BlockStrategyHelperBarWidget;
			m_label.SetBackgroundKey(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.T4, OpacityKeys.Opacity5));
			DockPanel container = new DockPanel();
			m_label.Content = container;
			container.Children.Add(index_text);
			container.Children.Add(code_text);
			container.Children.Add(name_text);
			code_text.SetForegroundKey(BrushKeys.SecurityName);
			name_text.SetForegroundKey(BrushKeys.SecurityName);
			index_text.SetForegroundKey(BrushKeys.C2);
			var _line = new Label() {
				BorderThickness = new Thickness(0, 1, 0, 1),
			};
			Label line = _line;
			line.SetBorderBrushKey(BrushKeys.L3);
			line.Height = 3;
			line.SetBackgroundKey(BrushKeys.T4);
			line.Padding = ThickNessHelper.zero;
			line.Margin = ThickNessHelper.zero;
			m_seperator.Child = line;
			m_label.HorizontalAlignment = HorizontalAlignment.Left;
		}

		/// <summary>
		/// Walks the row StackPanel in its current visual order and collects the block id of each
		/// StrategyItem whose block is not IsBad, skipping other children. For example, rows for
		/// blocks 7, 3 (bad) and 9 give [7, 9].
		/// </summary>
		public List<int> GetAfterDragBlockIDList() {
			List<int> ret = new List<int>();
			if(isDragged) {
				foreach(object item in ((((StackPanel)AssociatedObject).Children[0] as ScrollViewer).Content as StackPanel).Children) {
					var strategy_item = item as StrategyItem;
					if(strategy_item != null) {
						var block_id = strategy_item.block.id;
						if(strategy_item.block.IsBad == false) {
							ret.Add(block_id);
						}
					}
				}
			}
			return ret;
		}

		protected override void OnAttached() {
			base.OnAttached();
			// Preview events let the drag see presses and moves before the row controls handle
			// them.
			popup = new Popup() { AllowsTransparency = true, };
			this.AssociatedObject.PreviewMouseLeftButtonDown += mouse_left_button_down;
			this.AssociatedObject.PreviewMouseMove += mouse_move;
			this.AssociatedObject.PreviewMouseWheel += mouse_wheel;
			this.AssociatedObject.PreviewMouseLeftButtonUp += mouse_left_button_up;
		}

		/// <summary>
		/// Scrolls the row list one line per wheel event while the left button is held, so a drag
		/// can reach rows outside the view; a zero Delta does nothing.
		/// </summary>
		private void mouse_wheel(object sender, MouseWheelEventArgs e) {
			if(e.LeftButton == MouseButtonState.Pressed) {
				if(e.Delta > 0) {
					var scroll = ((AssociatedObject as StackPanel).Children[0] as ScrollViewer);
					scroll.LineUp();
				} else if(e.Delta < 0) {
					var scroll = ((AssociatedObject as StackPanel).Children[0] as ScrollViewer);
					scroll.LineDown();
				}
			}
		}

		protected override void OnDetaching() {
			base.OnDetaching();
			this.AssociatedObject.PreviewMouseLeftButtonDown -= mouse_left_button_down;
			this.AssociatedObject.PreviewMouseMove -= mouse_move;
			this.AssociatedObject.PreviewMouseWheel -= mouse_wheel;
			this.AssociatedObject.PreviewMouseLeftButtonUp -= mouse_left_button_up;
			popup = null;
		}

		/// <summary>
		/// Starts a drag unless the parent is in modify mode, F5 or F7 is held, or the press lands
		/// on a WeldalioIcon, or on a Path or Border beyond the width limit.
		/// </summary>
		private void mouse_left_button_down(object sender, MouseButtonEventArgs e) {
			var originalSource = e.OriginalSource as DependencyObject;
			if(parent_module.IsModifyMode()) {
				return;
			}
			if(originalSource == null || Keyboard.IsKeyDown(Key.F7) || Keyboard.IsKeyDown(Key.F5)) {
				return;
			}
			this.MouseDownPoint = e.GetPosition(this.AssociatedObject);
			var hitTestResult = this.AssociatedObject.InputHitTest(MouseDownPoint);
			var ActualWidth = 0.0;
			// Example: a second child 300 wide gives a limit of 275, so Path or Border hits with X
			// above 275 are ignored.
			if(AssociatedObject.Children.Count >= 2) {
				//排除点击StrategyItem内部的删除选项和过滤板块选项框
				ActualWidth = ((AssociatedObject.Children[1] as FrameworkElement).ActualWidth - 25);
			}
			if(hitTestResult != null) {
				if(MouseDownPoint.X > ActualWidth) {
					if(hitTestResult is System.Windows.Shapes.Path || hitTestResult is Border) {
						return;
					}
				}
				var replyObj = hitTestResult as DependencyObject;
				var weldalio_icon = replyObj.get_nearest_parent_with_type<WeldalioIcon>();
				if(weldalio_icon != null) {
					return;
				}
				// A WeldalioTag hit only records the tag so that a later move can show the "cannot
				// move" tip; only a StrategyItem hit captures the mouse and starts a real row
				// drag.
				find_row = replyObj.get_nearest_parent_with_type<StrategyItem>();
				var tag = replyObj.get_nearest_parent_with_type<WeldalioTag>();
				if(tag != null) {
					draggedItem = tag;
					//如果选项没有开启且未选中那么就设置为选中
					if(tag.IsChecked == false) {
						tag.IsChecked = true;
					}
					this._mouse_down = true;
					isDragged = false;
					isDragging = true;
				}
				// A row hit takes priority over a tag hit: when both are found, draggedItem is
				// overwritten with the row.
				if(find_row != null) {
					draggedItem = find_row;
					var row = ((((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).Children.IndexOf(draggedItem as UIElement)));
					dragindex = row;
					hitIndex = ((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).Children.IndexOf(find_row);
					// Capture keeps move and release events coming to the panel while the pointer
					// is outside it.
					this.AssociatedObject.CaptureMouse();
					this.ItemHeight = (int)find_row.ActualHeight;
					this._mouse_down = true;
					isDragging = true;
					isDragged = false;
					name_text.Text = find_row.title.Text;
					m_label.Height = find_row.ActualHeight;
					m_label.Width = find_row.ActualWidth;
					//拖拽的时候高亮
					find_row.isChecked = true;
				}
			}
		}

		/// <summary>
		/// Acts only after a press has armed a drag and while the left button is still held.
		/// </summary>
		private void mouse_move(object sender, MouseEventArgs e) {
			if(this._mouse_down == false) {
				return;
			}
			if(this.isDragging && e.LeftButton == MouseButtonState.Pressed) {
				if(draggedItem == null) {
					return;
				}
				var position = e.GetPosition(this.AssociatedObject);
				// Vertical movement of less than 8 pixels from the press is ignored, so a plain
				// click never opens the ghost.
				if(Math.Abs(position.Y - MouseDownPoint.Y) < 8) {
					return;
				}
				if(draggedItem is WeldalioTag) {
					//不可移动的选项
					IsShowTip = true;
					return;
				}
				var item = draggedItem as StrategyItem;
				this.popup.Child = m_label;
				popup.Width = ((FrameworkElement)this.AssociatedObject).ActualWidth;
				if(item != null) {
					m_seperator.Width = item.ActualWidth;
				} else {
					m_seperator.Width = ((AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).ActualWidth;
				}
				m_seperator.PlacementTarget = this.AssociatedObject;
				popup.PlacementTarget = this.AssociatedObject;
				if(this.popup.IsOpen == false) {
					this.popup.IsOpen = true;
				}
				// The ghost is centred on the cursor: its top is the cursor Y minus half the label
				// height. For example, a 30-pixel label at cursor Y 130 has its top at 115.
				Size popup_size = new Size(popup.ActualWidth, popup.ActualHeight);
				int pop_target_y = (int)m_label.ActualHeight / 2;
				popup.PlacementRectangle = new Rect(0, position.Y - pop_target_y, popup_size.Width, popup_size.Height);
				// Probes half a label below the cursor, at the ghost's lower edge, to find the row
				// the drop would land on.
				var mouse_point_hit_target = this.AssociatedObject.InputHitTest(new Point(position.X, position.Y + pop_target_y));
				if(mouse_point_hit_target != null) {
					var target_in_strategyItem = (mouse_point_hit_target as DependencyObject).get_nearest_parent_with_type<StrategyItem>();
					if(target_in_strategyItem != null) {
						var relative_pos = e.GetPosition(target_in_strategyItem);
						// position.Y minus the cursor's Y inside the hovered row gives that row's
						// top in panel coordinates, and the separator sits 4 pixels above it.
						// Example: cursor at 130, 10 pixels into the row, gives a row top of 120
						// and a separator at 116.
						m_seperator.PlacementRectangle = new Rect(0, position.Y - relative_pos.Y - 4, popup_size.Width, 3);
						// The separator is hidden only when the row top minus 4 minus the row
						// height is greater than the cursor Y.
						if(position.Y - relative_pos.Y - 4 - target_in_strategyItem.ActualHeight > position.Y) {
							m_seperator.IsOpen = false;
						} else {
							m_seperator.IsOpen = true;
						}
						if(target_in_strategyItem != find_row) {
							is_can_change = true;
						}
					} else {
						// No row is under the probe. Within 50 pixels of the top, the first row is
						// used; otherwise the panel's second child is used.
						var target_row = get_first_row(position);
						if(target_row == null) {
							target_row = get_last_row();
							var last_item = target_row as StrategyItem;
							if(last_item != null) {
								row_height = (int)last_item.ActualHeight;
							} else {
								var last_item_row = target_row as FrameworkElement;
								if(last_item_row != null) {
									row_height = (int)last_item_row.ActualHeight;
								}
							}
							if(target_row != find_row) {
								is_can_change = true;
							}
							var row_relative_pos = e.GetPosition(target_row);

							m_seperator.PlacementRectangle = new Rect(0, position.Y - row_relative_pos.Y - 4, popup_size.Width, 3);
							if(position.Y - row_relative_pos.Y - 4 - row_height > position.Y) {
								m_seperator.IsOpen = false;
							} else {
								m_seperator.IsOpen = true;
							}
							return;
						}
						if(target_row != find_row) {
							is_can_change = true;
						}
						var target_pos = e.GetPosition(target_row);
						var target_item = target_row as StrategyItem;
						if(target_item != null) {
							row_height = (int)target_item.ActualHeight;
						} else {
							var target_item_row = target_row as FrameworkElement;
							if(target_item_row != null) {
								row_height = (int)target_item_row.ActualHeight;
							}
						}

						m_seperator.PlacementRectangle = new Rect(0, position.Y - target_pos.Y - 4, popup_size.Width, 3);
						if(position.Y - target_pos.Y - 4 - row_height > position.Y) {
							m_seperator.IsOpen = false;
						} else {
							m_seperator.IsOpen = true;
						}
					}
				} else {
					// Same placement as the branch above, for when the probe hits nothing at all.
					var target_row = get_first_row(position);
					if(target_row == null) {
						target_row = get_last_row();
						var last_item = target_row as StrategyItem;
						if(last_item != null) {
							row_height = (int)last_item.ActualHeight;
						} else {
							var last_item_row = target_row as FrameworkElement;
							if(last_item_row != null) {
								row_height = (int)last_item_row.ActualHeight;
							}
						}
						if(target_row != find_row) {
							is_can_change = true;
						}
						var row_relative_pos = e.GetPosition(target_row);

						m_seperator.PlacementRectangle = new Rect(0, position.Y - row_relative_pos.Y - 4, popup_size.Width, 3);
						if(position.Y - row_relative_pos.Y - 4 - row_height > position.Y) {
							m_seperator.IsOpen = false;
						} else {
							m_seperator.IsOpen = true;
						}
						return;
					}
					if(target_row != find_row) {
						is_can_change = true;
					}
					var target_pos = e.GetPosition(target_row);
					var target_item = target_row as StrategyItem;
					if(target_item != null) {
						row_height = (int)target_item.ActualHeight;
					} else {
						var target_item_row = target_row as FrameworkElement;
						if(target_item_row != null) {
							row_height = (int)target_item_row.ActualHeight;
						}
					}

					m_seperator.PlacementRectangle = new Rect(0, position.Y - target_pos.Y - 4, popup_size.Width, 3);
					if(position.Y - target_pos.Y - 4 - row_height > position.Y) {
						m_seperator.IsOpen = false;
					} else {
						m_seperator.IsOpen = true;
					}
					m_seperator.IsOpen = true;
				}
				this.AssociatedObject.Cursor = WeldalioCours.Hand;
			}
		}

		/// <summary>
		/// Returns the first child of the StackPanel that holds the dragged element when the point
		/// is less than 50 pixels from the panel top, otherwise null. A first child that is not a
		/// StrategyItem also yields null. The empty default StackPanel keeps the Children check
		/// valid when nothing is being dragged.
		/// </summary>
		private UIElement get_first_row(Point point) {
			var ret = new StackPanel();
			if(draggedItem != null) {
				ret = (draggedItem as FrameworkElement).get_nearest_parent_with_type<StackPanel>();
			}
			if(ret.Children.Count > 0) {
				if(point.Y < 50) {
					return ret.Children[0] as StrategyItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the panel's second child, which is the drop target below the list, or null when
		/// the panel has fewer than two children.
		/// </summary>
		private UIElement get_last_row() {
			if(AssociatedObject.Children.Count >= 2) {
				return AssociatedObject.Children[1];
			}
			return null;
		}

		/// <summary>
		/// Finishes a drag: resolves the drop target, moves the dragged element within the row list
		/// when allowed, syncs the order and closes both popups.
		/// </summary>
		private void mouse_left_button_up(object sender, MouseButtonEventArgs e) {
			// A dragged tag ends here with a modal tip dialog, and nothing is reordered.
			if(IsShowTip && IsNeedShowTip) {
				Window window = (Window)Sdk.Helpers.make_Tip("\"利空股票池\"不可移动");
				window.ShowDialog();
				IsShowTip = false;
				return;
			}
			if(this.isDragging == false) {
				return;
			}
			this._mouse_down = false;
			this.isDragging = false;
			int half = (int)m_label.ActualHeight / 2;
			targetItem = null;
			this.AssociatedObject.ReleaseMouseCapture();
			this.AssociatedObject.Cursor = Cursors.Arrow;
			var position = e.GetPosition(this.AssociatedObject);
			// Probes half a label below the release point first; if nothing is there, probes one
			// grabbed-row height above it.
			var target = this.AssociatedObject.InputHitTest(new Point(position.X, position.Y + half));
			if(target == null && find_row != null) {
				target = this.AssociatedObject.InputHitTest(new Point(position.X, position.Y - find_row.ActualHeight));
			}
			// IsDown is true only when the release is below the press point; an equal Y counts as
			// upward.
			bool IsDown = false;
			if(MouseDownPoint.Y < position.Y) {
				IsDown = true;
			} else if(MouseDownPoint.Y > position.Y) {
				IsDown = false;
			}
			// Target order of preference: the row under the probe, then the first row when near
			// the top, then, when moving down, the panel's second child.
			if(target != null) {
				var reply = target as DependencyObject;
				find_row = reply.get_nearest_parent_with_type<StrategyItem>();
				if(find_row == null) {
					var first_row = this.get_first_row(position) as StrategyItem;
					if(first_row != null) {
						find_row = first_row;
					}
				}
				if(find_row == null && IsDown == true) {
					last_row = get_last_row();
				}
				if(find_row != null) {
					targetItem = find_row;
				}
				if(find_row == null && last_row != null && IsDown == true) {
					targetItem = last_row;
				}
			}
			if(IsDown == true && target == null) {
				targetItem = get_last_row();
			}
			var is_sync_server = false;
			// Reordering needs a target and, during the move, a hover over a row other than the
			// grabbed one.
			if(targetItem != null && is_can_change == true) {
				ListSItems = (AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel;
				var jumto = targetItem as StrategyItem;
				// A drop on a row places the dragged row above it. Removing a row from above the
				// target shifts the target up by one, so a downward move inserts at targetIndex -
				// 1. Example with rows A, B, C, D: dragging A onto C (index 2) gives B, A, C, D.
				// Dragging D up onto B (index 1) gives A, D, B, C. Dragging A down onto the last
				// row D inserts at index 3 and appends: B, C, D, A.
				if(jumto != null) {
					this.targetIndex = ListSItems.Children.IndexOf(jumto);
					bool IsTargetBottom = false;
					if(targetIndex == ListSItems.Children.Count - 1) {
						IsTargetBottom = true;
					}
					if(ListSItems.Children.IndexOf(jumto) >= 0 && hitIndex != -1) {
						var father_node = (this.draggedItem as UIElement);
						if(father_node != null) {
							this.is_can_change = false;
							is_sync_server = true;
							if(IsDown == true) {
								if(IsTargetBottom) {
									ListSItems.Children.Remove(father_node);
									ListSItems.Children.Insert(targetIndex, father_node);
								} else {
									ListSItems.Children.Remove(father_node);
									ListSItems.Children.Insert(Math.Max(targetIndex - 1, 0), father_node);
								}
							} else {
								ListSItems.Children.Remove(father_node);
								ListSItems.Children.Insert(targetIndex, father_node);
							}
						}
					}
				} else if(targetItem is FrameworkElement && hitIndex != -1) {
					var father_node = draggedItem as UIElement;
					if(father_node != null) {
						var relative = new Point(position.X, position.Y - 8);
						var pointer_index = GetChildrenIndexByPosition(relative) + 1;
						if(isInChildrenByIndex(pointer_index) && pointer_index != 0) {
							this.is_can_change = false;
							is_sync_server = true;
							if(IsDown == true) {
								ListSItems.Children.Remove(father_node);
								ListSItems.Children.Insert(pointer_index - 1, father_node);
							} else {
								ListSItems.Children.Remove(father_node);
								ListSItems.Children.Insert(pointer_index, father_node);
							}
						} else if(pointer_index != 0) {
							is_can_change = false;
							is_sync_server = true;
							ListSItems.Children.Remove(father_node);
							ListSItems.Children.Add(father_node);

						}
					}
				}
			}
			// Allows GetAfterDragBlockIDList to report the panel order from now on.
			isDragged = true;
			if(is_sync_server) {
				this.SortBlockList();
			}
			// draggedItem is cleared only together with a resolved row.
			if(find_row != null) {
				find_row = null;
				draggedItem = null;
			}
			popup.IsOpen = false;
			m_seperator.IsOpen = false;
		}

		/// <summary>
		/// Builds the id list from the manager's current blocks followed by the panel order after
		/// the drag, passes it to SortBlockList and, unless the manager reports a network error,
		/// awaits AsyncUpdate. Because the method is async void, the release handler does not wait
		/// for it. An empty combined list does nothing.
		/// </summary>
		async private void SortBlockList() {
			var id_list = BlockStockManager.current.GetBlockList().Select(item => item.id).ToList();
			var after_drag_list = this.GetAfterDragBlockIDList();
			id_list.AddRange(after_drag_list);
			if(id_list.Count == 0) {
				return;
			}
			BlockStockManager.current.SortBlockList(id_list);
			if(!BlockStockManager.current.isNetError()) {
				await BlockStockManager.current.AsyncUpdate();
			}
			return ;
		}

		/// <summary>
		/// Returns the row-list index of the StrategyItem under the point, or -1. When no row is
		/// hit and the target is the panel's second child, it retries 12 pixels above the
		/// separator's top.
		/// </summary>
		private int GetChildrenIndexByPosition(Point point) {
			var index = -1;
			var pointHitTarget = this.AssociatedObject.InputHitTest(point);
			object strategyItem = null;
			if(pointHitTarget != null) {
				strategyItem = (pointHitTarget as DependencyObject).get_nearest_parent_with_type<StrategyItem>();
				if(strategyItem != null) {
					var item = strategyItem as StrategyItem;
					if(item != null) {
						index = ((((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).Children.IndexOf(item)));
					}
				}
			}
			if(pointHitTarget == null || strategyItem == null) {
				if(targetItem is FrameworkElement) {
					int num = 12;
					var point2 = new Point(point.X, m_seperator.PlacementRectangle.Top - num);
					var pointHitTarget2 = this.AssociatedObject.InputHitTest(point2);
					if(pointHitTarget2 != null) {
						var strategyItem2 = (pointHitTarget2 as DependencyObject).get_nearest_parent_with_type<StrategyItem>();
						if(strategyItem2 != null) {
							var item = strategyItem2 as StrategyItem;
							if(item != null) {
								if(item != null) {
									index = ((((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).Children.IndexOf(item)));
								}
							}
						}
					}
				}
			}
			return index;
		}

		/// <summary>
		/// True exactly when index is below the row count. For example, with 4 rows, index 3 gives
		/// true and index 4 gives false.
		/// </summary>
		private bool isInChildrenByIndex(int index) {
			bool ret = false;
			var count = ((((this.AssociatedObject.Children[0] as ScrollViewer).Content as StackPanel).Children.Count));
			if(index + 1 > count) {
				ret = false;
			} else if(index < count) {
				ret = true;
			}
			return ret;
		}
	}
}
