/*
 * Builds a ranking list plugin that orders securities by price-change speed over a period the user
 * picks in a title-bar combo box. The constructor stores the sort order and then sets up the combo
 * box, with five minutes as the default period. Each period choice swaps the sort field, rebuilds
 * the column list and then refreshes. The column list is the three base columns plus one speed
 * column, picked by period and by sort order: Descending uses the rise columns and any other order
 * uses the decline columns. Disposing releases the ten speed columns before the base class
 * disposal runs.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.Plugin.Interface;
using System.Windows;

namespace Weldalio.Plugins
{
    /// <summary>
    /// Joins the shared summary-rank base with one speed column per period; the base gets its
    /// columns through _dataColumns, which returns the list RefreshColumns last built.
    /// </summary>
    internal sealed class SpeedSummaryRankPlugin : BaseSummaryRank<SummaryRankMTOptions, SummaryRankMTGeneralSettings, SummaryRankMTSecureSettings>
    {
        /// <summary>
        /// Set once disposal has finished, so a second Dispose call returns at once.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// The column list now shown. RefreshColumns replaces it as a whole on each period change,
        /// and it stays null until the constructor's first refresh.
        /// </summary>
        private List<RankDataColumn> _columns;
        /// <summary>
        /// 速度comboBox
        /// </summary>
        private WeldalioBorderComboBox _speedComboBox;

        /// <summary>
        /// 当前选中的速度
        /// </summary>
        private RankSpeeds _selectedRankSpeed;

        /// <summary>
        /// 基础列
        /// </summary>
        private readonly List<RankDataColumn> _dataColumnsBase = new List<RankDataColumn>()
            {
                new RankDataColumn("SecurityCode", typeof(SecurityRankItemDataValue))
                {
                    // Every column, base or speed, is 27 star units wide, so the four shown
                    // columns split the width evenly: 27 / (4 × 27) gives each a quarter.
                    Name = "代码",
                    Field = QuoteFields.full_code,
                    TextAlignment = TextAlignment.Left,
                    Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Left
                },
                new RankDataColumn("SecurityName", typeof(SecurityRankItemDataValue))
                {
                    Name = "名称",
                    Field =QuoteFields.security_name,
                    TextAlignment = TextAlignment.Left,
                    Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Left
                },
                new RankDataColumn("SecurityPrice", typeof(SecurityRankItemDataValue))
                {
                    Name = "现价",
                    Field = QuoteFields.latest,
                    TextAlignment = TextAlignment.Right,
                    Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
                    HeaderHoizontalAlignment = HorizontalAlignment.Right
                },

            };

        /// <summary>
        /// 速度对应枚举
        /// </summary>
        private readonly Dictionary<RankSpeeds, SummaryRankType> _dicSpeedToField = new Dictionary<RankSpeeds, SummaryRankType>()
			{
				{RankSpeeds.One, new SummaryRankType("SummaryRank.OneMinute", QuoteFields.futures_rise_one_minutes)},
				{RankSpeeds.Three, new SummaryRankType("SummaryRank.ThreeMinutes", QuoteFields.futures_rise_three_minutes)},
				{RankSpeeds.Five, new SummaryRankType("SummaryRank.FiveMinutes", QuoteFields.BLOCK_ACCER)},
				{RankSpeeds.Ten, new SummaryRankType("SummaryRank.TenMinutes", QuoteFields.futures_rise_ten_minutes)},
				{RankSpeeds.Fifteen, new SummaryRankType("SummaryRank.FifteenMinutes", QuoteFields.futures_rise_fifteen_minutes)},
			};

        /// <summary>
        /// A rise column and the decline column for the same period read the same quote field and
        /// differ only in key and Name; the sort order decides which one is shown. Each is created
        /// once per plugin and reused on every period change, so all ten live until Dispose.
        /// </summary>
        private RankDataColumn RiseOneMinuteRateColumn = new RankDataColumn("RiseOneMinuteRate", typeof(SecurityRankItemDataValue))
        {
            Name = "1分钟涨速",
            Field = QuoteFields.futures_rise_one_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn RiseThreeMinutesRateColumn = new RankDataColumn("RiseThreeMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="3分钟涨速",
            Field= QuoteFields.futures_rise_three_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        /// <summary>
        /// The five-minute columns read QuoteFields.BLOCK_ACCER, the same field _dicSpeedToField
        /// pairs with RankSpeeds.Five, so the shown column matches the sort field.
        /// </summary>
        private RankDataColumn RiseFiveMinutesRateColumn = new RankDataColumn("RiseFiveMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="5分钟涨速",
            Field=QuoteFields.BLOCK_ACCER,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn RiseTenMinutesRateColumn = new RankDataColumn("RiseTenMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="10分钟涨速",
            Field=QuoteFields.futures_rise_ten_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn RiseFifteenMinutesRateColumn = new RankDataColumn("RiseFifteenMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="15分钟涨速",
            Field= QuoteFields.futures_rise_fifteen_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        /// <summary>
        /// Decline set: shown when the sort order is anything other than Descending.
        /// </summary>
        private RankDataColumn DeclineOneMinuteRateColumn = new RankDataColumn("DeclineOneMinuteRate", typeof(SecurityRankItemDataValue))
        {
            Name = "1分钟跌速",
            Field = QuoteFields.futures_rise_one_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn DeclineThreeMinutesRateColumn = new RankDataColumn("DeclineThreeMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="3分钟跌速",
            Field= QuoteFields.futures_rise_three_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn DeclineFiveMinutesRateColumn = new RankDataColumn("DeclineFiveMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="5分钟跌速",
            Field=QuoteFields.BLOCK_ACCER,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn DeclineTenMinutesRateColumn = new RankDataColumn("DeclineTenMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="10分钟跌速",
            Field=QuoteFields.futures_rise_ten_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        private RankDataColumn DeclineFifteenMinutesRateColumn = new RankDataColumn("DeclineFifteenMinutesRate", typeof(SecurityRankItemDataValue))
        {
            Name="15分钟跌速",
            Field= QuoteFields.futures_rise_fifteen_minutes,
            TextAlignment = TextAlignment.Right,
            Width = new DataGridLength(27d, DataGridLengthUnitType.Star),
            HeaderHoizontalAlignment = HorizontalAlignment.Right
        };

        public SpeedSummaryRankPlugin(PluginDirectorBase director, string pluginGuid,SortOrder sortOrder)
            : base(director, pluginGuid)
        {
            // The sort order must be stored before LoadComboxItem runs, because building the
            // columns reads it to choose rise or decline columns.
            this._sortOrder = sortOrder;
            LoadComboxItem();
        }

        /// <summary>
        /// 加载comboBox
        /// </summary>
        private void LoadComboxItem()
        {
            // The lookup below needs the default key to be in _dicSpeedToField; all five periods
            // are.
            _selectedRankSpeed = RankSpeeds.Five;
            var defaultSpeedType=_dicSpeedToField[_selectedRankSpeed];

            // A combo box 21 units high, placed at the end of the plugin title bar further down.
            this._speedComboBox = new WeldalioBorderComboBox()
            {
                Height = 21d
            };
            foreach (var item in _dicSpeedToField)
            {
                // The Tag holds the whole dictionary entry, speed plus rank type, so the selection
                // handler can get both back without another lookup.
                var itemUi = new ComboBoxItem()
                {
                    Tag = item
                };
                // The visible text comes from the director's environment, looked up by
                // ShowNameKey, for example "SummaryRank.FiveMinutes".
                itemUi.Content=this.Director.Environment[item.Value.ShowNameKey];
    
                this._speedComboBox.Items.Add(itemUi);

                // Preselects the default item while no handler is attached yet, so this selection
                // does not run SpeedCombox_SelectionChanged.
                if(item.Key==this._selectedRankSpeed)
                {
                    this._speedComboBox.SelectedItem = itemUi;
                }
            }
            // Sorts by the default period's field; the second QuoteField argument is left empty.
            this._sortField = new QuoteField(defaultSpeedType.FieldID, "");

            // Columns are rebuilt before Refresh so the reload already shows the speed column that
            // matches the new sort field.
            this.RefreshColumns();
            this.Refresh();

            // The handler is attached only after setup, so only later selections reach it.
            this._speedComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.SpeedCombox_SelectionChanged);
            MTPluginTitleBar.AddTitleBarTailElement(this._speedComboBox);
        }

        /// <summary>
        /// Handles a period change. Anything that is not a ComboBoxItem tagged with a speed entry
        /// is ignored; otherwise it updates the period and the sort field, rebuilds the columns and
        /// refreshes. Example: picking the three-minute item under Descending order sets the sort
        /// field to futures_rise_three_minutes and shows RiseThreeMinutesRateColumn.
        /// </summary>
        private void SpeedCombox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            WeldalioBorderComboBox weldalioBorderComboBox = sender as WeldalioBorderComboBox;
            if (weldalioBorderComboBox != null)
            {
                ComboBoxItem comboBoxItem = weldalioBorderComboBox.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    var itemTag = comboBoxItem.Tag;
                    // The Tag holds a boxed struct, so it is type-checked with "is" and then
                    // unboxed; an "as" cast cannot target a non-nullable value type.
                    if (itemTag is KeyValuePair<RankSpeeds, SummaryRankType>)
                    {
                        KeyValuePair<RankSpeeds, SummaryRankType> speedAndType = (KeyValuePair<RankSpeeds, SummaryRankType>)itemTag;
                        this._selectedRankSpeed = speedAndType.Key;
                        this._sortField = new QuoteField(speedAndType.Value.FieldID, "");
                        this.RefreshColumns();
                        this.Refresh();
                    }
                }
            }
        }


        /// <summary>
        /// Builds a new list instead of editing the old one: the three base columns in order, then
        /// one speed column, four entries in all.
        /// </summary>
        private void RefreshColumns()
        {
            List<RankDataColumn> columns = new List<RankDataColumn>();
            columns.AddRange(_dataColumnsBase);
            columns.Add(this.SelectedSpeedColumn());
            this._columns = columns;
        }

        /// <summary>
        /// 当前选中速度对应的列
        /// </summary>
        private RankDataColumn SelectedSpeedColumn()
        {
            // Descending shows the rise column; every other sort order shows the decline column.
            if (this._sortOrder == SortOrder.Descending)
            {
               return this.SelectedRiseSpeedColumn();
            }

            return SelectedDeclingSpeedColumn();
        }

        /// <summary>
        /// 选中速度列
        /// </summary>
        private RankDataColumn SelectedRiseSpeedColumn()
        {
            // Maps the selected period to its rise column; any value outside the five cases falls
            // through to null.
            switch (_selectedRankSpeed)
            {
                case RankSpeeds.One:
                    return this.RiseOneMinuteRateColumn;

                case RankSpeeds.Three:
                    return this.RiseThreeMinutesRateColumn;

                case RankSpeeds.Five:
                    return this.RiseFiveMinutesRateColumn;

                case RankSpeeds.Ten:
                    return this.RiseTenMinutesRateColumn;

                case RankSpeeds.Fifteen:
                    return this.RiseFifteenMinutesRateColumn;
            }

            return null;
        }

        /// <summary>
        /// 选中速度列
        /// </summary>
        private RankDataColumn SelectedDeclingSpeedColumn()
        {
            // The same mapping for the decline columns, again null for any other value.
            switch (_selectedRankSpeed)
            {
                case RankSpeeds.One:
                    return this.DeclineOneMinuteRateColumn;

                case RankSpeeds.Three:
                    return this.DeclineThreeMinutesRateColumn;

                case RankSpeeds.Five:
                    return this.DeclineFiveMinutesRateColumn;

                case RankSpeeds.Ten:
                    return this.DeclineTenMinutesRateColumn;

                case RankSpeeds.Fifteen:
                    return this.DeclineFifteenMinutesRateColumn;
            }

            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated calls stop here, so nothing is disposed twice.
            if (this._disposed)
            {
                return;
            }
            // Only an explicit dispose (disposing true) releases the speed columns; a call with
            // disposing false goes straight to the base class.
            if (disposing)
            {
                this.RiseOneMinuteRateColumn.Dispose();
                this.RiseThreeMinutesRateColumn.Dispose();
                this.RiseFiveMinutesRateColumn.Dispose();
                this.RiseTenMinutesRateColumn.Dispose();
                this.RiseFifteenMinutesRateColumn.Dispose();
                this.DeclineOneMinuteRateColumn.Dispose();
                this.DeclineThreeMinutesRateColumn.Dispose();
                this.DeclineFiveMinutesRateColumn.Dispose();
                this.DeclineTenMinutesRateColumn.Dispose();
                this.DeclineFifteenMinutesRateColumn.Dispose();
            }
            // The flag is set only after base disposal returns, so if that throws, a later call
            // runs the whole method again.
            base.Dispose(disposing);
            this._disposed = true;
        }


        /// <summary>
        /// The base class reads its columns through this property and gets the list RefreshColumns
        /// last built.
        /// </summary>
        protected override List<RankDataColumn> _dataColumns
        {
            get { return _columns; }
        }
    }
}
