/*
 * Builds trees of LayoutModel nodes that describe how an area is split into nested panes, each
 * node carrying a Dock direction and a Ratio on a 1000 scale. GetLayoutModel is the single
 * builder: the Uniform type yields a grid computed from row and column counts, each named preset
 * type yields a fixed tree written out literally, and any other type yields null. The two Generate
 * overloads feed it either "RxC" text or a type alone. GetLayout accepts any name, trying grid
 * text first and then an enum name. The class keeps no state between calls, so the methods can be
 * called in any order.
 */
using Weldalio.Sdk.Config;
using PrefabComponent.Model;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
	/// <summary>
	/// Has no fields; every member returns a freshly built tree or null.
	/// </summary>
	public static class LayoutModelGenerator
	{
		/// <summary>
		/// Parses text such as "3x4" into a Uniform grid, with the row count first and the column
		/// count second, so "2x3" means 2 rows by 3 columns. Returns null for blank text, for text
		/// that does not split into exactly two parts, and for parts that are not integers.
		/// </summary>
		public static LayoutModel Generate(string rowColFormat)
		{
			//数字x数字 2x2 3x3
			if (string.IsNullOrWhiteSpace(rowColFormat)) return null;
			// Lowercasing lets "2X3" split too. "2x3x4" yields three parts and "x3" yields an
			// empty first part, and the next checks reject both.
			var rowcolcount = rowColFormat.ToLower().Split('x');
			if (rowcolcount.Length != 2) return null;
			// int.TryParse with its default style allows surrounding spaces and a sign, so " 2 x 3
			// " parses. Inputs like "-2x3" or "0x3" also pass here and reach the Uniform builder,
			// which returns an empty root rather than null.
			if (!int.TryParse(rowcolcount[0], out var row) || !int.TryParse(rowcolcount[1], out var col)) return null;

			return GetLayoutModel(LayoutModelType.Uniform, row, col);
		}

		/// <summary>
		/// Passes 0,0 for the counts because presets ignore them. Asking for Uniform this way
		/// returns an empty root.
		/// </summary>
		public static LayoutModel Generate(LayoutModelType layoutType)
		{
			// A preset type gives the same tree as calling GetLayoutModel with that type directly;
			// a type with no case gives null.
			return GetLayoutModel(layoutType, 0, 0);
		}




		/// <summary>
		/// rowCount and colCount are read only for Uniform. Every call builds a new tree, so
		/// callers can change the result without touching later calls.
		/// </summary>
		public static LayoutModel GetLayoutModel(LayoutModelType layoutType, int rowCount = 0, int colCount = 0)
		{
			// Each case constructs all of its objects anew, so no two returned trees share a node.
			switch (layoutType)
			{
				case LayoutModelType.Uniform:
					// The root always covers the whole area with Ratio 1000 and Dock Left; its
					// children hold the actual split.
					var rootlayout = new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
					};

					// A count of zero or below stops here. The result is a root with an empty
					// children list, and callers receive it as non-null.
					if (colCount <= 0 || rowCount <= 0) return rootlayout;

					// A single column becomes one flat stack of Top cells. "1x1" also lands here
					// and gives one Top child with Ratio 1000.
					if (colCount == 1)
					{
						for (int i = 0; i < rowCount; i++)
						{
							// Ratios use double division so they add up to 1000; with 3 rows each
							// is 333.33. Leaf cells built in this method get no Childrens list
							// assigned, unlike the preset leaves, which get empty lists.
							rootlayout.Childrens.Add(new LayoutModel()
							{
								Dock = Dock.Top,
								Ratio = 1000d / rowCount,
							});
						}
					}
					else if (rowCount == 1)
					{
						// A single row with more than one column becomes one flat run of Left
						// cells; "1x4" gives four cells of Ratio 250.
						for (int i = 0; i < colCount; i++)
						{
							rootlayout.Childrens.Add(new LayoutModel()
							{
								Dock = Dock.Left,
								Ratio = 1000d / colCount,
							});
						}

					}
					else
					{
						// Otherwise the grid is built columns first, with each Left column holding
						// rowCount Top cells. For "2x3", three columns of 333.33 each hold two
						// cells of 500, six cells in all.
						for (int i = 0; i < colCount; i++)
						{
							var left = new LayoutModel() { Dock = Dock.Left, Ratio = 1000d / colCount, Childrens = new List<LayoutModel>() };
							rootlayout.Childrens.Add(left);
							for (int j = 0; j < rowCount; j++)
							{
								left.Childrens.Add(new LayoutModel()
								{
									Dock = Dock.Top,
									Ratio = 1000d / rowCount,
								});
							}
						}
					}

					return rootlayout;

				#region 1,2,3,4,5,6,7,8,9,10,13,14,15
				// OneLeftThreeRight has two Left halves of 500. The left half stays whole and the
				// right half splits into three Top cells of 333 each, which sum to 999. Every
				// preset node has Id null and a Childrens list, which is empty at the leaves.
				case LayoutModelType.OneLeftThreeRight:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}//three
					};

				// TwoLeftOneRight splits the left half into two Top cells of 500 and leaves the
				// right half whole.
				case LayoutModelType.TwoLeftOneRight:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Top,
												Ratio = 500,
												Childrens = new List<LayoutModel>()
											},
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Top,
												Ratio = 500,
												Childrens = new List<LayoutModel>()
											},
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								}
						}
					};

				// TwoTopOneBottom keeps Dock Left on the root, but its two halves dock Top. The
				// upper half splits into two Left cells of 500 and the lower half stays whole.
				case LayoutModelType.TwoTopOneBottom:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 500,
												Childrens = new List<LayoutModel>()
											},
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 500,
												Childrens = new List<LayoutModel>()
											},
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								}
						}
					};

				// OneLeftTwoRight leaves the left half whole and splits the right half into two
				// Top cells of 500.
				case LayoutModelType.OneLeftTwoRight:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};

				// OneUpTwoDown docks the root itself Top. The upper half stays whole and the lower
				// half holds two Left cells of 500.
				case LayoutModelType.OneUpTwoDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Top,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};

				// OneUpThreeDown has two Top halves under a Dock Left root. The upper half stays
				// whole and the lower half splits into three Left cells of 333.
				case LayoutModelType.OneUpThreeDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio =333,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};


				// OneUpFourDown follows the same shape, but the lower half holds four Left cells
				// of 250, which sum exactly to 1000.
				case LayoutModelType.OneUpFourDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio =250,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};

				// TwoUpOneDown docks the root Top, like OneUpTwoDown. The upper half holds two
				// Left cells of 500 and the lower half stays whole.
				case LayoutModelType.TwoUpOneDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Top,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								}
						}
					};

				// TwoUpThreeDown splits both Top halves. There are two Left cells of 500 above and
				// three Left cells of 333, 333 and 334 below; the odd 334 makes the lower row sum
				// to 1000.
				case LayoutModelType.TwoUpThreeDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 500,
											Childrens = new List<LayoutModel>()
										},
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 334,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};
				// ThreeUpOneDown puts three Left cells of 333, 333 and 334 in the upper half and
				// leaves the lower half whole.
				case LayoutModelType.ThreeUpOneDown:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Left,
											Ratio = 334,
											Childrens = new List<LayoutModel>()
										}
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Top,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								}
						}
					};
				// ThreeLeftOneRight splits the left half into three Top cells of 333, 333 and 334
				// and leaves the right half whole.
				case LayoutModelType.ThreeLeftOneRight:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 333,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 334,
											Childrens = new List<LayoutModel>()
										}
									}
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								}
						}
					};
				// OneLeftFourRight leaves the left half whole and splits the right half into four
				// Top cells of 250.
				case LayoutModelType.OneLeftFourRight:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
								},
								new LayoutModel()
								{
									Id = null,
									Dock = Dock.Left,
									Ratio = 500,
									Childrens = new List<LayoutModel>()
									{
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										},
										new LayoutModel()
										{
											Id = null,
											Dock = Dock.Top,
											Ratio = 250,
											Childrens = new List<LayoutModel>()
										}
									}
								}
						}
					};
				// OneBigFiveSmall has six leaves. An upper Top band of 666 splits into a large
				// Left cell of 666 and a Left column of 333 holding two Top cells of 333. A lower
				// Top band of 333 holds three Left cells of 333.
				case LayoutModelType.OneBigFiveSmall:
					return new LayoutModel
					{
						Id = null,
						Dock = Dock.Left,
						Ratio = 1000,
						Childrens = new List<LayoutModel>()
						{
									new LayoutModel()
									{
										Id = null,
										Dock = Dock.Top,
										Ratio =  666,
										Childrens = new List<LayoutModel>()
										{
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 666,
												Childrens = new List<LayoutModel>()
											},
											new LayoutModel()
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 333,
												Childrens = new List<LayoutModel>()
												{
													 new LayoutModel()
													 {
														 Id = null,
														 Dock = Dock.Top,
														 Ratio = 333,
														 Childrens = new List<LayoutModel>()
													 },
													 new LayoutModel()
													 {
														 Id = null,
														 Dock = Dock.Top,
														 Ratio = 333,
														 Childrens = new List<LayoutModel>()
													 }
												}
											}
										}
									},
									new LayoutModel()
									{									
										Id = null,
										Dock = Dock.Top,
										Ratio = 333,
										Childrens = new List<LayoutModel>()
										{
											new LayoutModel
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 333,
												Childrens = new List<LayoutModel>()
											},
											new LayoutModel
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 333,
												Childrens = new List<LayoutModel>()
											},
											new LayoutModel
											{
												Id = null,
												Dock = Dock.Left,
												Ratio = 333,
												Childrens = new List<LayoutModel>()
											},
										}
									},
						}
					};
				#endregion

				// Any type value without a case ends here as null, including a number cast to the
				// enum that names no member.
				default:
					return null;
			}
		}

		/// <summary>
		/// Turns a name into a layout by trying grid text first and then an enum name. It returns
		/// null for blank text. Grid text with a zero or negative count, such as "0x2", gets the
		/// empty Uniform root from Generate and never reaches the name lookup.
		/// </summary>
		public static LayoutModel GetLayout(string layoutName)
		{
			//数字x数字 2x2 3x3
			if (string.IsNullOrWhiteSpace(layoutName)) return null;

			// Grid text is parsed by Generate, so "2X3" is a grid as well. A malformed grid string
			// gives null there and still gets a chance to match a preset name below.
			var gridLayout = Generate(layoutName);
			if (gridLayout != null) return gridLayout;

			// The lookup ignores case, so "oneuptwodown" matches OneUpTwoDown. Enum.TryParse also accepts digit
			// strings as underlying values, so a bare number can select a type.
			if (System.Enum.TryParse<LayoutModelType>(layoutName, true, out LayoutModelType layootType))
				return GetLayoutModel(layootType);

			// Only text that matches neither form arrives here. A digit string accepted by the
			// enum parse but having no case has already returned null through GetLayoutModel's
			// default.
			return null;
		}

	}
}
