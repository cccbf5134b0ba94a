/*
 * Represents one saved stock-screening strategy as a selectable tab with a query title, a
 * percentage label and hover icons for edit, save and delete. When its query runs, it fetches the
 * matching securities, keeps at most 300 of them, stores them in its block when allowed and
 * broadcasts the query, the list and the result state to sibling widgets under the nearest
 * BlockStrategyHelperBarWidget. In parallel it pushes the list to a per-user remote index and
 * reads back two numeric columns to show a signed percentage. Empty stock-list replies with error
 * code "1" are retried every two seconds, up to eight times. Saving either updates the current
 * block or takes the first free system block with id 232 or more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Console = System.Console;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Theme = Weldalio.UI.Theme;
using NotifyType = Weldalio.Sdk.NotifyType;
using WencaiSelectedSecuritiesReplyData = Weldalio.Sdk.Quotes.WencaiSelectedSecuritiesReplyData;

namespace Module.TorteLio
{
    /// <summary>
    /// Much of the behaviour depends on `block`: while it is Blocks.bad, the item has not been
    /// saved, so nothing is written to BlockStockManager and indexid falls back to a fixed id.
    /// </summary>
    internal class StrategyItem : Widget, IBlockSettable, IWeekEventListenerNode,ISecuritiesSettable, IRequestable {
		private const string InputTip = "请在右侧输入选股条件...";
		/// <summary>
		/// Format slots are {0} user id, {1} index id, {2} the market-grouped code list built in
		/// ActionSecuritiesToCustomTable and {3} the action ("create", "change" or "delete").
		/// </summary>
		private static string CreateUrl = "http://customindex.example/service/?reqtype=1&action={3}&userid={0}&indexid={1}&codelist={2}";
        /// <summary>
        /// Format slots are {0} user id, {1} index id, {2} the requested column list and {3} the
        /// ever-increasing tempid, so no two queries share the same URL.
        /// </summary>
        private static string QueryUrl = "http://customindex.example/service/?reqtype=2&userid={0}&indexid={1}&version=0&datetime=0(0-0)&rettype=4&datatype={2}&temp={3}";
        private TextLabel price = new TextLabel()
        {
            Height = 56, Width = 70, 
            HorizontalAlignment = HorizontalAlignment.Right, 
			HorizontalContentAlignment = HorizontalAlignment.Right, 
            Padding = new Thickness(6, 0, 6, 0),
        };

        private TextLabel title = new TextLabel() { 
            Height = 56, Width = 160,
            HorizontalAlignment = HorizontalAlignment.Left, 
			HorizontalContentAlignment = HorizontalAlignment.Left, 
            Padding = new Thickness(12, 0, 6, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        public WeldalioTopTag button = new WeldalioTopTag();
        private WeldalioIcon editimage = new WeldalioIcon("DrawingGroup.Edit") { Height = 13, Width = 12 };
        private WeldalioIcon saveimage = new WeldalioIcon("DrawingGroup.Save") { Height = 13, Width = 12 };
        private WeldalioIcon deleimage = new WeldalioIcon("DrawingGroup.Delete") { Height = 13, Width = 12 };
        private Block _block = Blocks.bad;

        /// <summary>
        /// Builds a two-column grid: the title fills the star column, and the price and all three
        /// icons share the auto column, where the icons sit at its top right with margins that keep
        /// edit/save left of delete. The theme listener is registered here, so ForwardWeakEvent
        /// only fires after the layout exists.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout() {
			var layout = new WidgetLayout {Content = button};
            ThemeColorEventMananger.AddListener(Theme.current, this);

            button.Resources["Brush.ControlMouseOver"] = Theme.ResourceBrush("Item.MouseOver.Background");
            button.Resources["Brush.WeldalioTag.SelectedBackground"] = Theme.ResourceBrush("Brush.SelectTab");

            button.GroupName = "Strategy";
            button.Margin = new Thickness(0);

            price.VerticalAlignment = VerticalAlignment.Center;
            price.VerticalContentAlignment = VerticalAlignment.Center;

            var dockPanel = new Grid();
            button.HorizontalAlignment = HorizontalAlignment.Stretch;
            dockPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
            dockPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star)});
            dockPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dockPanel.Children.Add(price);
            dockPanel.Children.Add(title);
            dockPanel.Children.Add(editimage);
			dockPanel.Children.Add(saveimage);
            dockPanel.Children.Add(deleimage);

            SetToolButtonProperty();

            button.MouseEnter += OnHandleMouseEnter;
            button.MouseLeave += OnHandleMouseLeave;
            button.BorderThickness = new Thickness(1);
            Grid.SetColumn(price, 1);
            title.wrapping = TextWrapping.Wrap;
            DockPanel.SetDock(title, Dock.Left);
            DockPanel.SetDock(price, Dock.Right);
            button.Content = dockPanel;

			// A left click broadcasts this item's query and list to the siblings, except when it
			// lands within 25 px of the right edge on a Path or Border, so clicks on the icon area
			// are left to the icons' own handlers.
			button.PreviewMouseLeftButtonDown += (sender,e) => {
				var tempBtn = sender as WeldalioTopTag;
				if (tempBtn != null) {
                    Point location_point = e.GetPosition(tempBtn);
					IInputElement tempPath = tempBtn.InputHitTest(location_point);
					var maxx=tempBtn.ActualWidth-25;
					if(tempPath!=null && location_point.X > maxx ){
						if (tempPath is Path||tempPath is Border)
						{
							return;
						}
					}
				}
                CastQuery();
                // When no list has been fetched yet, the siblings get the shared empty list, so
                // they are cleared rather than left showing another strategy's result.
                if (securities != null)
                {
                    CastSecurities(securities, chunks_info);
                }
                else
                {
                    CastSecurities(EmptySecuriites, chunks_info);
                }

			};
            editimage.PreviewMouseLeftButtonDown += OnEdit;
			saveimage.PreviewMouseLeftButtonDown += OnSave;
			layout.SetBorderBrushKey("Brush.WeldalioTag.HighLightBorder");
            return layout;
        }

        /// <summary>
        /// Re-applies the two theme brushes whenever the theme manager raises its event; any event
        /// is reported as handled.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object source, EventArgs e) {
            if (managerType == typeof(ThemeColorEventMananger)) {
                button.Resources["Brush.ControlMouseOver"] = Theme.ResourceBrush("Item.MouseOver.Background");
                button.Resources["Brush.WeldalioTag.SelectedBackground"] = Theme.ResourceBrush("Brush.SelectTab");
            }
            return true;
        }

        /// <summary>
        /// Lets the parent bar run its save, then leaves edit mode and swaps the save icon back to
        /// the edit icon; nothing changes when no parent bar is found.
        /// </summary>
        private void OnSave(object o, MouseButtonEventArgs e) {
            BlockStrategyHelperBarWidget parent = Helpers.get_nearest_parent_with_type<BlockStrategyHelperBarWidget>(this);
            if (parent != null) {
                parent.Save();
                isEdit = false;
                editimage.Visibility = Visibility.Visible;
                saveimage.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Marks this item as the one being modified in the parent bar and puts the bar into check
        /// mode with this button before showing the save icon.
        /// </summary>
        private void OnEdit(object o, MouseButtonEventArgs e) {
            BlockStrategyHelperBarWidget parent = Helpers.get_nearest_parent_with_type<BlockStrategyHelperBarWidget>(this);
            if (parent != null) {
                parent.ModifyingStrategy = this;
                isEdit = true;
                BratenorEventArgs args = new BratenorEventArgs { From = "左侧列表按钮" };
                parent.OnItemCheckMode(button, args);
                editimage.Visibility = Visibility.Collapsed;
                saveimage.Visibility = Visibility.Visible;
            }
        }

		bool isEditMode = false;
		public bool isEdit {
			get {	return isEditMode;	}
			set {	isEditMode=value;	}
		}

		/// <summary>
		/// Setting true broadcasts the current list and query to the siblings; setting false stops
		/// the data feed, which also keeps a running stock-list request alive only for checked
		/// items.
		/// </summary>
		public bool isChecked { 
			get {
                return button.IsChecked == true ? true : false;
			}
			set {
                button.IsChecked = value;

                if (value)
                {
                    CastSecurities(securities,chunks_info);
					CastQuery();
                }
                else
                    StopDataFeed();
			}
		}
		private string _IwencaiQuery;
		public string IwencaiQuery {
			get { return _IwencaiQuery; }
			// Every new query first cancels pending work. While the input tip is showing, the
			// first assignment keeps the tip text, clears the tip flag and restores the normal
			// text brush instead of showing the value.
			set {
                StopDataFeed();
                _IwencaiQuery = value;
                if (value != null && !isTipping)
                {
                    title.Text = value;
                }
                if (isTipping) {
					isTipping = false;
				}
			} 
		}

        public bool _isTipping = false;
        public bool isTipping {
			get { return _isTipping; }
			// Turning the tip on shows the input placeholder, clears the percentage and forces
			// edit mode, so hovering shows the save icon.
			set {
				_isTipping=value;
				if(_isTipping){
					title.Text = InputTip;
                    price.Text = string.Empty;
					title.SetForegroundKey("Brush.QuetionTip");
                    isEdit = true;
				}else{
					title.SetForegroundKey("Brush.Text");
				}
			}
		}

        public Block block { 
            get { return _block; } 
            set { _block = value; } 
        }

        public StrategyItem(ViewableModule parent_module) : base(parent_module) {
            this.SetBackgroundKey("Brush.Control");
        }

        public bool is_sort_default_header { get; set; }

        /// <summary>
        /// Edit and save icons are offered only for a saved block or a new item, and which one
        /// shows follows edit mode; delete is always offered on hover.
        /// </summary>
        private void OnHandleMouseEnter(object o, MouseEventArgs e) {
            if (!block.IsBad||isNew)
            {
                if (isEditMode)
                {
                    editimage.Visibility = Visibility.Collapsed;
                    saveimage.Visibility = Visibility.Visible;
                }
                else
                {
                    editimage.Visibility = Visibility.Visible;
                    saveimage.Visibility = Visibility.Collapsed;
                }
            }
            deleimage.Visibility = Visibility.Visible;
        }
		
		private void OnHandleMouseLeave(object o, MouseEventArgs e) {
			editimage.Visibility = Visibility.Collapsed;
			saveimage.Visibility = Visibility.Collapsed;
			deleimage.Visibility = Visibility.Collapsed;
		}
		
		/// <summary>
		/// The icons start hidden and appear only on hover, so the delete handler is wired here
		/// once rather than on each hover.
		/// </summary>
		private void SetToolButtonProperty(){
            editimage.Width = 12;
            saveimage.Width = 12;
            deleimage.Width = 12;
			saveimage.Margin = new Thickness(3, 3, 26, 0);
            editimage.Margin = new Thickness(3, 3, 26, 0);
			deleimage.Margin = new Thickness(3, 3, 5, 0);
			saveimage.ToolTip = "保存"; 
            editimage.ToolTip = "编辑"; 
			deleimage.ToolTip = "删除"; 
			SetImageTopRight(saveimage);
            SetImageTopRight(editimage);
			SetImageTopRight(deleimage);
			editimage.Visibility=Visibility.Collapsed;
			saveimage.Visibility=Visibility.Collapsed;
			deleimage.Visibility=Visibility.Collapsed;
            deleimage.PreviewMouseLeftButtonDown += OnHandleDelete;			
		}

        /// <summary>
        /// Asks for confirmation in a modal window owned by the main window. The item is hidden and
        /// RemoveChanged is raised only when the dialog returns true.
        /// </summary>
        private void OnHandleDelete(object o, MouseEventArgs e){
			NotifyBox notifyBoxControl=new NotifyBox();
			notifyBoxControl.Mode=NotifyType.Normal;
			
			notifyBoxControl.MessageContent.Inlines.Add("是否删除\"");
			notifyBoxControl.MessageContent.Inlines.Add (new TextBlock () { Text = title.Text, MaxWidth = 130 });
			notifyBoxControl.MessageContent.Inlines.Add("\"");
			notifyBoxControl.MessageContent.Inlines.Add("及板块中的股票?");
			
			notifyBoxControl.MessageContent.TextWrapping=TextWrapping.Wrap;
			notifyBoxControl.MessageTitle.Visibility = Visibility.Collapsed;
			notifyBoxControl.LeftButton.SetContentKey("Common.DialogDelete");
			notifyBoxControl.RightButton.SetContentKey("Common.DialogCancel");
			WeldalioIcon weldalioIcon=new WeldalioIcon("DrawingGroup.About");
			notifyBoxControl.ImageLabel.Content=weldalioIcon;
			notifyBoxControl.ImageLabel.Visibility = Visibility.Visible;
			weldalioIcon.Width=30;
			weldalioIcon.Height=30;
	
			notifyBoxControl.ImageLabel.VerticalContentAlignment =VerticalAlignment.Center;
			notifyBoxControl.ImageLabel.HorizontalContentAlignment =HorizontalAlignment.Left;
			WeldalioWindow module_window = notifyBoxControl.MakeNotifyWindow(notifyBoxControl, 310, 140, WindowStartupLocation.CenterOwner,Application.Current.MainWindow, "确认");
			module_window.Loaded+=(sender3,e3)=>{
				module_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
			};
			module_window.ShowInTaskbar=false;
            if (module_window.ShowDialog() == true) {
                // For a saved block, the list is emptied first so the "delete" request carries an
                // empty code list, then the block itself is removed from the store.
                if (!block.IsBad)
                {
                    _securities = new List<Security>();
                    ActionSecuritiesToCustomTable("delete");
                    BlockStockManager.current.RemoveBlock(block.id);
                }
                this.Visibility = Visibility.Collapsed;
                RemoveChanged?.Invoke(this);
            }
		}

		private void SetImageTopRight(WeldalioIcon image) {
			image.HorizontalAlignment=HorizontalAlignment.Right;
			image.VerticalAlignment=VerticalAlignment.Top;
			Grid.SetColumn(image, 1);
		}

        private ICollection<Security> _securities;
        private DispatcherTimer retry_timer;
        private Requestor security_list_requestor;
        private Requestor custom_requestor;
        private Requestor base_requestor;
        private ushort retry_timer_count;
        private DateTime lasted_update_time = DateTime.MinValue;
        public ICollection<string> chunks_info { get;set; }
        /// <summary>
        /// Keeps at most the first 300 securities, e.g. a 450-item list is cut to items 0 to 299.
        /// The remaining side effects run only while the item is visible.
        /// </summary>
        public ICollection<Security> securities {
            get {
                return _securities;
            }
            set {
                if (value!=null&&value.Count > 300)
                {
                    _securities = (value as List<Security>).GetRange(0, 300);
                }
                else
                {
                    _securities = value;
                }
                if (!this.IsVisible) {
					return;
				}
                // The block's stored list is overwritten only for a saved block that is checked
                // and not being edited, so edits in progress never reach the store.
                if (!block.IsBad && isChecked && !isEdit)
                {
                    if (securities != null)
                    {
                        BlockStockManager.current.UpdateSecuriesToBlock(block.id, securities as List<Security>);
                    }
                    else {
                        BlockStockManager.current.UpdateSecuriesToBlock(block.id, new List<Security>());
                    }
                }
                // For a non-empty list, the remote index is synced in three stages: check that it
                // exists, create it, then change it on later updates. Each stage ends by reading
                // the percentage again.
                if (_securities != null && _securities.Count > 0)
                {
                    if (!isHasCheckTable)
                    {
                        GetRisePercentage(true);
                    }
                    else if (!isHasCreateTable)
                    {
                        ActionSecuritiesToCustomTable("create");
                    }
                    else
                    {
                        ActionSecuritiesToCustomTable("change");
                    }
                    if (isChecked)
                    {
                        CastSecurities(securities,chunks_info);
                    }
                }
                else {
                    // An empty list shows "--" in the plain brush and, if checked, clears the
                    // siblings with the shared empty list.
                    SetTiping("--");
                    price.SetForegroundKey("Brush.Plain");
                    if (isChecked)
                    {
                        CastSecurities(EmptySecuriites,chunks_info);
                    }
                }
            }
        }
        /// <summary>
        /// Shared empty list passed to siblings whenever there is nothing to show.
        /// </summary>
        public List<Security> EmptySecuriites = new List<Security>();

        /// <summary>
        /// Sends a StrategryResult to every IBlockStrategySecuritiesSettable under the parent
        /// layout, skipping this item and other strategy items. The result is built from the item's
        /// current list, lasted_update_time and the given chunks_info.
        /// </summary>
        public void CastSecurities(ICollection<Security> securities,ICollection<string> chunks_info) {
            BlockStrategyHelperBarWidget parent = Helpers.get_nearest_parent_with_type<BlockStrategyHelperBarWidget>(this);
            if (parent != null)
            {
                foreach (var item in Helpers.find_logic_children<IBlockStrategySecuritiesSettable>(parent.ParentLayout))
                {
                    if (item != this && !(item is StrategyItem))
                    {
                        item.set_securities(
                            new StrategryResult() { 
                                securities=_securities as List<Security>,
                                lasted_update_time= lasted_update_time,
                                chunks_info = chunks_info as List<string>

                            });
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current query to the same set of siblings as CastSecurities; does nothing when
        /// no parent bar is found.
        /// </summary>
        public void CastQuery()
        {
            BlockStrategyHelperBarWidget parent = Helpers.get_nearest_parent_with_type<BlockStrategyHelperBarWidget>(this);
            if (parent != null)
            {
                foreach (var item in Helpers.find_logic_children<IBlockStrategySecuritiesSettable>(parent.ParentLayout))
                {
                    if (item != this && !(item is StrategyItem))
                    {
                        item.set_query(IwencaiQuery);
                    }
                }
            }
        }

        /// <summary>
        /// Groups codes by market text and joins them as Market(code,code);Market(code). For
        /// example, codes 1 and 2 in market A and code 3 in market B give "A(1,2);B(3)". An empty
        /// list gives an empty code list.
        /// </summary>
        public void ActionSecuritiesToCustomTable(string Action) {
            var userId = DataService.Current.auth_info.Passport.ValueOf("userid");
            var indexId = this.indexid;

            var data = new Dictionary<string, List<string>>();
            foreach (var item in _securities)
            {
                var type = item.Market.ToString();
                if (!data.ContainsKey(type)) {
                    data.Add(type,new List<string>());
                }
                data[type].Add(item.Code.ToString());
            }
            var parastr = string.Empty;
            foreach (var item in data)
            {
                var codeliststr = string.Empty;
                foreach (var it in item.Value)
                {
                    if (!string.IsNullOrEmpty(codeliststr))
                    {
                        codeliststr += ",";
                    }
                    codeliststr += it;
                }
                if (!string.IsNullOrEmpty(parastr))
                {
                    parastr += ";";
                }
                parastr += string.Format("{0}({1})", item.Key, codeliststr);
                
            }

            var args = new http_RequestArgs(string.Format(CreateUrl,userId, indexId
                , parastr,Action));
            custom_requestor = DataService.Current.Provider.SendRequest(args);
            // Any completed action means the index now exists, so the create stage is skipped
            // afterwards. The follow-up read is not forced, so it returns at once when the list is
            // empty, as after a delete.
            custom_requestor.DoneUI((_, __) => {
                if (!isHasCreateTable)
                {
                    isHasCreateTable = true;
                }
                GetRisePercentage(false);
            });
        }

        /// <summary>
        /// Sync stage flags: the check flag is set by the first query reply, and the create flag is
        /// set once the index is known to exist or has been created.
        /// </summary>
        private bool isHasCheckTable = false;
        private bool isHasCreateTable = false;

        /// <summary>
        /// Force bypasses the empty-list guard; it is used for the first existence check, which
        /// must run even before codes are known.
        /// </summary>
        public void GetRisePercentage(bool Force)
        {
            if (!Force)
            {
                if (securities == null|| securities.Count==0) {
                    return;
                }
            }
            
            var userid = DataService.Current.auth_info.Passport.ValueOf("userid");
            var indexId = this.indexid;
            var Para6 = "1,6,10";
            // tempid is pre-incremented, so the first query sends 1, the next 2, and so on.
            var args = new http_RequestArgs(string.Format(QueryUrl, userid, indexId, Para6, (++tempid).ToString()));
            base_requestor = DataService.Current.Provider.SendRequest(args);
            base_requestor.DoneUI((_, data) => {
				http_ReplyData replydata=data as http_ReplyData;
                // The first reply only decides between "create" (when the text reports the index
                // as not found) and "change", then returns without parsing. The percentage arrives
                // through the read that follows the action.
                if (!isHasCheckTable) {
                    if (replydata.data.Contains("ud-index not found"))
                    {
                        ActionSecuritiesToCustomTable("create");
                        isHasCheckTable = true;
                        (_ as Requestor).Cancel();
                    }
                    else {
                        ActionSecuritiesToCustomTable("change");
                        isHasCheckTable = true;
                        isHasCreateTable = true;
                        (_ as Requestor).Cancel();
                    }
                    return;
                }
				// The reply is read as a header line of column ids and a value line; for each
				// header equal to "6" or "10", the value at the same position is parsed, and a
				// failed parse leaves 0.
				var stringArray=replydata.data.Split('\n');
				if (stringArray.Length>1) {
					var Titles=stringArray[0].Split(',');
					var Values=stringArray[1].Split(',');
					double close = 0, preclose = 0;
					int index = 0;
					foreach (var item in Titles)
					{
						if (item == "6")
						{
							double.TryParse(Values[index], out close);
						}
						else if (item == "10")
						{
							double.TryParse(Values[index], out preclose);
						}

						index++;
					}
					SetPercentage(preclose, close);
				}
			});	
		}

		public void SetTiping(string tip)
		{
			price.Text=tip;
			price.SetForegroundKey("Brush.Text");
		}
		
		/// <summary>
		/// Shows "--" for NaN input or a non-positive second argument. Otherwise r = (latest -
		/// preclose) / preclose; for example latest 10.5 and preclose 10 give r = 0.05, shown with
		/// a leading "+" in "P" format.
		/// </summary>
		public void SetPercentage(double latest,double preclose)
		{
			if (double.IsNaN(latest) || double.IsNaN(preclose) || preclose <= 0) {
                SetPercentageNull();
                return;
            }
			double r = (latest - preclose) / preclose;			
			if(r>0){
				price.Text = "+" + r.ToString("P");
			}else{
				price.Text = r.ToString("P");
			}
			// Values within one millionth of zero are drawn in the plain brush, so rounding noise
			// is not colored as a rise or fall.
			if(r>-0.000001&&r < 0.000001){
				price.SetForegroundKey("Brush.Plain");
				return;
			}
			if(r>0){
				price.SetForegroundKey("Brush.Rise");
			}else{
				price.SetForegroundKey("Brush.Fall");
			}
		}

		/// <summary>
		/// A saved block gives "h" plus its hex id, left-padded with zeros to six characters; for
		/// example id 232 gives hex "e8", three zeros are added and the result is "h000e8". Unsaved
		/// items use "h00001", or "h00002" when new.
		/// </summary>
		public string indexid {
			get {
				string result = "h00001";
				if (!_block.IsBad)
				{
					result = "h";
					var hex = Convert.ToString(block.id, 16);
					for (int i = Math.Max(0, 6 - hex.Length - 1); i > 0; i--)
					{
						result += "0";
					}
					result += hex;
				}
                else if (isNew) {
					result = "h00002";
				}

				return result;
			}
		}

        public override void MarketChanged(string market) { }
        /// <summary>
        /// When auto-query is on and a query exists, the list is fetched again. Otherwise the grid
        /// is marked normal and the stored list is assigned to itself so the setter's persistence,
        /// sync and broadcast run again.
        /// </summary>
        public override void StartDataFeed() {
            if (isChecked)
            {
                CastQuery();
            }
            if (IsAutoQueryIwencai&&!string.IsNullOrEmpty(IwencaiQuery))
            {
                request_securites();
            }
            else {
                CastResult(ResultType.Nomal);
                if (_securities != null)
                {
                    securities = _securities;
                }
            }
        }

        public override void StopDataFeed() {
            CancelRequest();
			// A checked item's stock-list request survives a stop, so selecting it does not drop a
			// fetch in progress.
			if (!isChecked) {
				security_list_requestor?.Cancel();
				security_list_requestor = null;
			}

            retry_timer_count = 0;
        }
        public void CancelRequest() {
            retry_timer?.Stop();
            custom_requestor?.Cancel();
            custom_requestor = null;
            base_requestor?.Cancel();
            base_requestor = null;
        }

        /// <summary>
        /// CancelRequest stops the retry timer on every call, so the timer runs only between an
        /// error-code "1" reply and the next attempt. The loading state is shown only when no list
        /// was showing before the reset.
        /// </summary>
        public void request_securites() {
            CancelRequest();
            if (string.IsNullOrEmpty(IwencaiQuery))
            {
                return;
            }
            if (security_list_requestor != null) {
                security_list_requestor.Cancel();
                security_list_requestor = null;
            }
            if (retry_timer == null) {
                retry_timer = new DispatcherTimer();
                retry_timer.Interval = new TimeSpan(0, 0, 0, 2);
                retry_timer.Tick += (sender, e) => {
                    retry_request_securities();
                };
            }
            if (securities == null||securities.Count==0) {
                CastResult(ResultType.Lodding);
            }

            // The backing field is reset directly, bypassing the setter, so nothing is persisted
            // or broadcast until a reply arrives.
            _securities = new List<Security>();
            var args = new WencaiSelectedRequestArgs(IwencaiQuery);
            security_list_requestor = DataService.Current.Provider.SendRequest(args);
            security_list_requestor.DoneUI((_, data) => {
                lasted_update_time = ServerTimerManager.current.GetServerDateTime();

                WencaiSelectedSecuritiesReplyData reply = data as WencaiSelectedSecuritiesReplyData;
                // An empty reply with error code "1" means the result is not ready: a
                // "calculating" tip replaces an empty or "--" label and a retry is scheduled. Any
                // other empty reply ends with no result, or the first-in state while editing.
                if (reply.data.Count <= 0) {
                    if (reply.errorcode == "1")
                    {
                        if (string.IsNullOrEmpty(price.Text) || price.Text == "--")
                        {
                            SetTiping("计算中...");
                        }
                        retry_timer.Start();
                    }
                    else { 
                        SetPercentageNull();
                        CastResult(isEdit?ResultType.FirstIn:ResultType.NoResult);
                        chunks_info = reply.chunks_info;
                        securities = new List<Security>();
                        retry_timer.Stop();
                        retry_timer_count = 0;
                    }
                }
                else {
                    CastResult(ResultType.Nomal);
                    retry_timer_count = 0;
                    retry_timer.Stop();
                    chunks_info = reply.chunks_info;
                    securities = reply.data; 
                }
            });
        }


        /// <summary>
        /// Result state reaches the grids only while this item is checked, so background strategies
        /// never change what is displayed.
        /// </summary>
        public void CastResult(ResultType type) {
            if (isChecked) {
                BlockStrategyHelperBarWidget parent = Helpers.get_nearest_parent_with_type<BlockStrategyHelperBarWidget>(this);
                if (parent != null)
                {
                    foreach (var item in Helpers.find_logic_children<IResultSettable>(parent.ParentLayout))
                    {
                        item.GridResult=type;
                    }
                }
            }
        }

		private void SetPercentageNull() {
            price.SetForegroundKey("Brush.Plain");
            price.Text = "--";
        }

		/// <summary>
		/// The count is pre-incremented: ticks 1 to 8 each start a new request, and the ninth gives
		/// up. It then cancels the fetch and publishes an empty result through the setter.
		/// </summary>
		private void retry_request_securities() {
			if ((++retry_timer_count) > 8) {
				retry_timer.Stop();
                retry_timer_count = 0;
				security_list_requestor?.Cancel();
				security_list_requestor = null;
				CastResult(isEdit ? ResultType.FirstIn : ResultType.NoResult);
                chunks_info = new List<string>();
                securities = new List<Security>();
				return;
			}
			request_securites();
        }

        /// <summary>
        /// Leaves edit mode and, for a saved block, restores the stored query and list before
        /// fetching and broadcasting again; an unsaved item only leaves edit mode.
        /// </summary>
        public void Cancel()
        {
            isEdit = false;
            if (!block.IsBad)
            {
                IwencaiQuery = BlockStockManager.current.GetBlockXn(block.id);
                securities = BlockStockManager.current.GetBlockSecurities(block.id);
                request_securites();
                CastQuery();
            }

        }
        /// <summary>
        /// A saved block gets its name and stored query set to the current query, any list added,
        /// and a new fetch. An unsaved item with an empty query is left as is.
        /// </summary>
        public void Save() {

            isEdit = false;
            if (!block.IsBad)
            {
                BlockStockManager.current.UpdateNameToBlock(block.id, IwencaiQuery);
                BlockStockManager.current.UpdateIwencaiBlockXn(block.id, IwencaiQuery);
                if (securities != null)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, securities as List<Security>);
                }
                request_securites();
                return;
            }
            if(string.IsNullOrEmpty(IwencaiQuery))
            {
                return;
            }
            Block available_block = Blocks.bad;
            // Takes the first system block with id 232 or more that the store does not yet hold.
            // When none is free, nothing is created and the item stays unsaved.
            foreach (Block item in Blocks.SystemBlockList) {
                if (item.id >= 232 && !IsHasBlock(item))
                {
                    available_block = item;
                    break;
                }
            }
            if (!available_block.IsBad)
            {
                BlockStockManager.current.AddIwencaiBlock(IwencaiQuery, available_block.id, IwencaiQuery);
                if (securities != null) {
                    BlockStockManager.current.AddSecurityToBlock(available_block.id, securities as List<Security>);
                    if (securities.Count > 0)
                    {
                        // The remote index is created right away only when there are codes to
                        // send.
                        ActionSecuritiesToCustomTable("create");
                    }
                }   
                block = available_block;
                request_securites();
            }
            isEdit = false;
        }

        private bool IsHasBlock(Block block) {
            return BlockStockManager.current.IsBlockExsis(block.id);
        }

        /// <summary>
        /// Set from outside; StartDataFeed reruns the query only when this is true.
        /// </summary>
        public bool IsAutoQueryIwencai;
        /// <summary>
        /// Lets an unsaved item show the edit icons and use the second fallback index id.
        /// </summary>
        public bool isNew=false;
        public int tempid = 0;

        /// <summary>
        /// Raised with this item after a confirmed delete, once the item is hidden.
        /// </summary>
        public StrategyRemove RemoveChanged;

        public delegate void StrategyRemove(StrategyItem item);
    }
}
