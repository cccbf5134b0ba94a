/*
 * Builds the manager variant of the mark grid. Five column builders get localized headers, widths
 * and binding names, then go to the base as DataGridColumnsProvider. Their mouse, check, click and
 * text events go to handlers of the base view model, and the color icon column gets a custom sort.
 * The check column is enabled only while the grid shows at least one mark. Batch mark changes from
 * the plugin's mark manager refresh the text cells of the affected rows.
 */
using Weldalio;
using Weldalio.UI.Attach;
using Weldalio.UI;
using PrefabComponent.Business;
using PrefabComponent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;


namespace Weldalio.Widgets
{
    internal class MarkGridManagerViewModel : MarkGridViewModel
    {
        /// <summary>
        /// The builders are kept as fields so the constructor can attach handlers and the check
        /// column's Enabled flag can be changed later.
        /// </summary>
        private CheckColumnCreate _checkColumnCreate;
        private TextColumnCreate _columnCreate;
        private IconColumnCreate _iconColumnCreate;
        private IconConstColumnCreate _iconConstColumnCreate;
        private VisBtnAndTextColumnCreate _visBtnAndTextColumnCreate;

        public MarkGridManagerViewModel(IMarkResourceProvider resourceProvider)
            :base(resourceProvider, ChangeColumnType.Manager)
        {
            _checkColumnCreate = new CheckColumnCreate
            {
                ColumnHeaderKey = ResourceProvider.GetColumnHeader("MarkManagerment.Code"),
                HeaderWidth = 92,
                WidgetSize = WidgetSize.Normal,
                ColumnName = ColumnProvider.CheckBoxColumn,
                BindName = "CheckBoxColumnModel",
            };

            _columnCreate = new TextColumnCreate
            {
                ColumnHeaderKey = ResourceProvider.GetColumnHeader("MarkManagerment.Name"),
                HeaderWidth = 92,
                FontSize = FontKeys.Normal,
                ColumnName = ColumnProvider.TextColumn,
                BindName = "TextColumnModel",
            };
            _iconColumnCreate = new IconColumnCreate
            {
                ColumnHeaderKey = ResourceProvider.GetColumnHeader("MarkManagerment.ColorMark"),
                HeaderWidth = 64,
                ColumnName = ColumnProvider.FixPathIconConstColumn,
                BindName = "ColorIconColumn",
            };
            _iconConstColumnCreate = new IconConstColumnCreate
            {
                ColumnHeaderKey = ResourceProvider.GetColumnHeader("MarkManagerment.NumberMark"),
                HeaderWidth = 64,
                ColumnName = ColumnProvider.IconConstColumn,
                BindName = "NumberIconColumn",
            };
            _visBtnAndTextColumnCreate = new VisBtnAndTextColumnCreate
            {
                ColumnHeaderKey = ResourceProvider.GetColumnHeader("MarkManagerment.TextMark"),
                HeaderWidth = 342,
                ColumnName = ColumnProvider.VisBtnAndTextBoxColumn,
                BindName = "VisBtnAndTextBoxColumnModel",
            };

            // Sets the starting state from rows already loaded; with none, the builder keeps its
            // default Enabled value.
            if (MarkDataModelCount > 0)
            {
                _checkColumnCreate.Enabled = true;
            }

            // Keeps the check column in step later on: a count of 0 disables it, and any positive
            // count enables it.
            ShowingMarkNumberChanged += count =>
            {
                _checkColumnCreate.Enabled = count > 0;
            };
            // Keyed by the color column's BindName, so sorting that column uses SortByColorCheck.
            sortFuncs["ColorIconColumn"] = SortByColorCheck;
            _iconColumnCreate.ContentMouseUp += ShowColorPop;
            _iconConstColumnCreate.ContentMouseUp += ShowNumberPop;

            _checkColumnCreate.ContentChecked += CheckColumContentBoxOnCheck;
            _checkColumnCreate.HeaderChecked += CheckColumHeaderBoxOnCheck;
            _visBtnAndTextColumnCreate.VisBtnOnClick += VisBtnOnClick;

            _visBtnAndTextColumnCreate.TextBoxOnTextChanged += TextBoxOnTextChanged;
            WidgetPluginService.MarkManager.MarkChanged += BatchMarkChanged;
            DataGridColumnsProvider = new ColumnCreate[]
            {
                _checkColumnCreate,
                _columnCreate,
                _iconColumnCreate,
                _iconConstColumnCreate,
                _visBtnAndTextColumnCreate,
            }.ToList();
        }


        /// <summary>
        /// Refreshes the text cell of each changed security that has a row in the grid; securities
        /// with no row are skipped.
        /// </summary>
        private void BatchMarkChanged(IReadOnlyList<Security> list)
        {
            foreach (var item in list)
            {

                var mark = GetMarkDataModel(item);
                if (mark != null)
                {
                    var fieldAndValueList = mark.TextColumnModel.FieldToValue;
                    // The dictionary ends up unchanged. Going through a new empty one makes each
                    // assignment differ from the previous value, so a setter that ignores equal
                    // values still raises its update.
                    mark.TextColumnModel.FieldToValue = new Dictionary<Field, object>();
                    mark.TextColumnModel.FieldToValue = fieldAndValueList;
                }
            }
        }
    }
}
