/*
 * Draws a strip of clickable event markers along the bottom edge of a candle chart, grouped by bar
 * date, and keeps the detail tables those markers open. start_all_request drives it. On a new
 * security it clears all state and sends requests. Their replies are accepted through for_security
 * only while that security is still shown, and are parsed into canvas_data entries under _sync.
 * Each handler then queues do_effect on the UI thread, which rebuilds main_canva from those
 * entries. L markers come from the caller's dictionary through Draw_L, and marker positions come
 * from parent_canvas, which start_all_request already reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.Xml;
using System.Data;
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Core;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.Charting
{
	public class candle_event
		: UserControl
	{
		static double   font_size= 9;
		#region 成员

		#region const_members
		private const double btn_width = 16;
		private const double btn_height = 16;
		private const double row_height = 25;
		private const double margin_y = 6;
		private const string bang_URL = "http://data.stockdesk.example/client/index/code/";
		private const string zhang_URL = "http://qd.stockdesk.example/client/lhb/index.php?";
		private const string cai_URL = "http://basic.stockdesk.example/new/";
		private const string q_URL = "http://basic.stockdesk.example/stock_jiejing/";
		private const string _TITLE = "标题";
		private const string _TIME = "时间";
		private const string _URL = "地址";
		private const string _QXZL = "权息资料";
		private const string _DATE = "日期";
		private const string _COUNT = "数量(万股)";
		private const string _RATIO = "占股本比";
		private const string _TYPE = "类型";
		#endregion

		#region my_members
		/// <summary>
		/// Security.bad_value means nothing is loaded. start_all_request compares against this to
		/// choose between a full reload and a plain redraw, and for_security compares against it to
		/// drop replies for an earlier security.
		/// </summary>
		private Security _security = Security.bad_value;
		private string _codename= string.Empty;
	
		#endregion

		#region other_members

	        /// <summary>
	        /// Bar width and gap in pixels. start_all_request overwrites both from the series data,
	        /// and polyline_point_to_drawing_point uses them to turn a bar index into an x
	        /// position.
	        /// </summary>
	        private double                  stick_width                     =   5;
	        private double                  stick_interval                  =   2;
			private ChartCanvas _parent_canvas;
	        /// <summary>
	        /// Strip height. It sets the control's Height and, in start_all_request, the top margin
	        /// that puts the strip's bottom on the plot area's bottom edge.
	        /// </summary>
	        private double                  _canvas_height                  =   23;
		/// <summary>
		/// Rebuilt in full by each do_effect call. It holds one DockPanel per marker date plus the
		/// highlight borders of groups with several buttons.
		/// </summary>
		private Canvas main_canva=new Canvas();
		private DrawingImage img_Q=Theme.MakeDrawingImageFromDrawing("DrawingGroup.Q");
		private DrawingImage img_QEx =Theme.MakeDrawingImageFromDrawing("DrawingGroup.QEX");
		private DrawingImage img_bang=Theme.MakeDrawingImageFromDrawing("DrawingGroup.bang");
		private DrawingImage img_zhang=Theme.MakeDrawingImageFromDrawing("DrawingGroup.zhang");
		private DrawingImage img_cai=Theme.MakeDrawingImageFromDrawing("DrawingGroup.cai");
		private DrawingImage img_LRED =  Theme.MakeDrawingImageFromDrawing ("DrawingGroup.L_RED");
		private DrawingImage img_LBLUE =  Theme.MakeDrawingImageFromDrawing ("DrawingGroup.L_BLUE");
		#endregion

		#region kind_list

		#region candle_kind
			public RightStatus   candle_right;
		#endregion

		#region date_kind
			public DateTime last_time;
		#endregion
		
		#endregion

		#region private_object

		/// <summary>
		/// Guards canvas_data_list and the item lists. Reply handlers fill them and do_effect reads
		/// them on the UI thread.
		/// </summary>
		private object _sync=new Object();

		/// <summary>
		/// Each grid shows one DataTable's DefaultView. The qxzl and psgss grids sit in the tabs of
		/// Q_tabcontrol, while cai_datagrid is opened in a window of its own.
		/// </summary>
		private DataGrid cai_datagrid = new DataGrid
		{  	
                BorderThickness=new Thickness(0),
	    };
		private DataGrid qxzl_datagrid=new DataGrid();
		private DataGrid psgss_datagrid=new DataGrid();
		private System.Data.DataTable cai_datatable=new System.Data.DataTable();
		private System.Data.DataTable qxzl_datatable=new System.Data.DataTable();
		private System.Data.DataTable psgss_datatable=new System.Data.DataTable();
			/// <summary>
			/// Opened in a window by a Q marker click. Its Tag is set to the security name and code
			/// once the name request replies.
			/// </summary>
			private TabControl Q_tabcontrol = new TabControl ();
			private TabItem QXZL_tag = new TabItem{ Header=_QXZL };
			private TabItem PSGSS_tag = new TabItem{ Header="配售股上市" };
		#endregion
		
		#region list

			/// <summary>
			/// Marker dates after snapping to bar times. The bang click handler builds its URL from
			/// bang_time, not from the date passed to the label.
			/// </summary>
			DateTime bang_time;
			DateTime zhang_time;
			DateTime cai_time;

		/// <summary>
		/// One entry per marker date, each holding the sub_data buttons for that date. Entries are
		/// matched by exact DateTime, so two sources share an entry only when their dates are equal
		/// after snapping.
		/// </summary>
		private List<canvas_data> canvas_data_list = new List<canvas_data>();
		/// <summary>
		/// Full QXSM text per row for the qxzl table, sorted newest first by init_Q_data.
		/// </summary>
		private List<qxzl_item_data> qxzl_item_data_list = new List<qxzl_item_data>();
		private List<cai_item_data> cai_item_data_list= new  List<cai_item_data>();
			private List<l_item_data> L_item_data_list = new List<l_item_data> ();
		#endregion

		#region Request
		/// <summary>
		/// Fields asked for in the Q candle request: the bar date and the QXSM text that
		/// init_Q_data parses.
		/// </summary>
		private readonly List<Field> _fields = new List<Field> {
                                                                      
                                                                      QuoteFields.date_time,QuoteFields.QXSM
                                                                      
                                                };

		private readonly List<Field> request_fields = new List<Field>
		{
			QuoteFields.DQLTG
		};
		#endregion

		#endregion

		#region public_menber_and_pro

		/// <summary>
		/// Day is the default. The bang, zhang and cai labels and the highlight border are visible
		/// only when this equals Periods.day.
		/// </summary>
		public Period candle_period=Periods.day;
		public double canvas_height { get { return _canvas_height;} }
		public ChartCanvas parent_canvas
		{
			get{return _parent_canvas;}
			set{
					_parent_canvas=value;
				}
		}

		#endregion

		#region constructor

		/// <summary>
		/// Each table gets its columns before its grid is set up, because init_data_grid binds the
		/// grid to the table's DefaultView and the grid generates its columns from it.
		/// </summary>
		public candle_event()
		{
			VerticalAlignment=VerticalAlignment.Top;
			Height=canvas_height;
			Content=main_canva;
			init_data_table(cai_datatable,"cai");
			init_data_grid(cai_datagrid,cai_datatable,"cai");
			init_data_table(qxzl_datatable,"qxzl");
			init_data_grid(qxzl_datagrid,qxzl_datatable,"qxzl");
			init_data_table(psgss_datatable,"psgss");
			init_data_grid(psgss_datagrid,psgss_datatable,"psgss");
			QXZL_tag.Content=qxzl_datagrid;
			Q_tabcontrol.Items.Add(QXZL_tag);
			PSGSS_tag.Content=psgss_datagrid;
			Q_tabcontrol.Items.Add(PSGSS_tag);
			// Raises the strip above sibling elements with a lower ZIndex, so markers stay
			// clickable over the chart.
			Panel.SetZIndex(this,10);
		}

		#endregion

		#region Q_event

		/// <summary>
		/// Parses the reply, then moves table filling and redrawing to the UI thread through the
		/// Dispatcher, since both touch WPF elements. The request is handed to GC_Timer_Instance
		/// afterwards.
		/// </summary>
		void Handle_Q(Requestor req,ReplyData data) 
		{
			var reply=data as CandleReplyData;

				init_Q_data(reply);
				Dispatcher.BeginInvoke((Action)(()=>{
							fill_qxzl_data_to_dable(qxzl_item_data_list);
							do_effect();
				}));
				GC_Timer_Instance.GetInstance().AddNewRequest(req);
		}

		/// <summary>
		/// Only a non-empty body is processed. It is turned into bytes with Encoding.Default,
		/// converted from UTF-8 to Encoding.Default, and decoded back. It is then parsed on the UI
		/// thread, because init_q_data writes to psgss_datagrid. The request is released in either
		/// case.
		/// </summary>
		private void Handle_http(Requestor req,ReplyData e)
		{
			var reply = e as http_ReplyData;
			if (reply.data.Length > 0)
			{
				byte[] buf = Encoding.Default.GetBytes(reply.data);
                            	byte[] buf_new = Encoding.Convert(Encoding.UTF8, Encoding.Default, buf);
				string strbuffer = Encoding.Default.GetString(buf_new);
				
				Dispatcher.BeginInvoke ((Action)( () => {
					init_q_data(strbuffer);
				}));
			}
				GC_Timer_Instance.GetInstance().AddNewRequest(req);
		}

		#endregion

			// A reply is handled only while its security is still the one shown; a reply for an
			// earlier security goes straight to GC_Timer_Instance.
			private RequestRepliedEventHandler for_security(Security currentsecurity,RequestRepliedEventHandler handle)
			{
				return (r,d)=>{ if(_security==currentsecurity) handle(r,d); else GC_Timer_Instance.GetInstance().AddNewRequest(r); };
			}

			#region request_Q_func

			/// <summary>
			/// Sends two requests for Q data. One is a candle request over
			/// Periods.candle_financial, without rights adjustment, for _fields. The other is an
			/// HTTP fetch of the security's .txt file under q_URL. Both replies pass through
			/// for_security.
			/// </summary>
			private void request_Q(Security currentsecurity,ViewableModule parent_module)
			{
				var request = new CandleRequestArgs(currentsecurity, Periods.candle_financial,"0",0,new RightArgs{ Status = RightStatus.no_right }, _fields, true);

				DataService.Current.Provider.SendRequest(request).RequestReplied(for_security(currentsecurity,Handle_Q));

				var request1=new http_RequestArgs(q_URL+currentsecurity.code.ToString()+".txt");
					DataService.Current.Provider.SendRequest(request1).RequestReplied(for_security(currentsecurity,Handle_http));
			}

			#endregion
			#region bang_event

			/// <summary>
			/// Parses, then only redraws on the UI thread. No table is filled, because the bang
			/// marker opens a web page instead.
			/// </summary>
			void Handle_bang(Requestor req,ReplyData data) 
			{
				var reply=data as InfoServerFileReplyData;

					init_bang_data(reply);
					Dispatcher.BeginInvoke((Action)(()=>{
												do_effect();
					}));

				GC_Timer_Instance.GetInstance().AddNewRequest(req);
			}
			#endregion
			#region request_bang_func
				private void request_bang(Security currentsecurity,ViewableModule parent_module)
				{
					// The server file path is built from the security code: code C gives
					// client/lhb/C.xml.
					string path=@"client/lhb/"+currentsecurity.code.ToString()+@".xml";

					var request=new InfoServerFileRequestArgs(path);
					DataService.Current.Provider.SendRequest(request).RequestReplied(for_security(currentsecurity,Handle_bang));
				}
			#endregion

			#region zhang_event
			void Handle_zhang(Requestor req,ReplyData data) 
			{
				var reply=data as InfoServerFileReplyData;

					init_zhang_data(reply);
					Dispatcher.BeginInvoke((Action)(()=>{
													do_effect();
					}));
					GC_Timer_Instance.GetInstance().AddNewRequest(req);
			}
				#endregion
				#region request_zhang_func
				private void request_zhang(Security currentsecurity,ViewableModule parent_module)
				{
					// Unlike bang and cai, this fetches a script path with the code as a query
					// parameter. init_zhang_data then finds the date inside a tag named after the
					// code.
					var request=new InfoServerFileRequestArgs(@"/zx/harden.lua?code="+currentsecurity.code.ToString());
					DataService.Current.Provider.SendRequest(request).RequestReplied(for_security(currentsecurity,Handle_zhang));
				}
				#endregion


			#region cai_event
			/// <summary>
			/// Fills the cai table as well as redrawing, both on the UI thread.
			/// fill_cai_data_to_table reads cai_item_data_list under _sync.
			/// </summary>
			void handle_cai(Requestor req,ReplyData data) 
			{
				var reply=data as InfoServerFileReplyData;

					init_cai_data(reply);
					Dispatcher.BeginInvoke((Action)(()=>{
							fill_cai_data_to_table();
							do_effect();
					}));
				GC_Timer_Instance.GetInstance().AddNewRequest(req);

			}
			#endregion
			#region request_cai_func
				private void request_cai(Security currentsecurity,ViewableModule parent_module)
				{
					var request=new InfoServerFileRequestArgs(@"client/report/"+currentsecurity.code.ToString()+@".xml");

					DataService.Current.Provider.SendRequest(request).RequestReplied(for_security(currentsecurity,handle_cai));
				}
			#endregion


		#region init_data
	/// <summary>
	/// Turns each candle row that has a positive date and a QXSM value into a qxzl table item and a
	/// Q marker. The marker tip drops the last character of the text, while the table keeps the
	/// full text. A row that fails to parse is skipped by the empty catch, and the other rows are
	/// still used.
	/// </summary>
	void init_Q_data(CandleReplyData reply)
        {
			lock (_sync) 
			{
				foreach (var row in reply.data)
				{
					FieldValue time = FieldValue.bad_value,value=FieldValue.bad_value;
					row.TryGetValue(QuoteFields.date_time, out time);
					row.TryGetValue(QuoteFields.QXSM,out value);
					if ((!time.Equals(FieldValue.bad_value)) && (time.ValueAs<int>() > 0) && (!value.Equals(FieldValue.bad_value)))
					{
						try {
							var date_time = DateTime.ParseExact(time.ValueAs<string>(), "yyyyMMdd", CultureInfo.CurrentCulture);
							string value_string = value.ValueAs<string>();
							// Example: text "ABC;" gives the tip "ABC". An empty text gives an
							// empty tip, rather than a Substring call with length -1.
							string send_value = value_string.Length > 0 ? value_string.Substring(0, value_string.Length - 1) : string.Empty;

							qxzl_item_data_list.Add(new qxzl_item_data(date_time, value_string));

							// x.X is the marker's pixel position. x.Y carries the bar index, or -1
							// when the date is not on the axis.
							var x = polyline_point_to_drawing_point(date_time);
							
							// If the date falls in a bar whose own time differs, the marker takes
							// the bar's time, so it merges with other markers on that bar. The x.Y
							// > 0 test leaves dates at index -1, and at index 0, unchanged.
							var realtime=parent_canvas.axis_x.index_to_value((int)x.Y);
							if(realtime!=date_time && x.Y>0)
							{
								date_time=realtime;
							}

							// Markers with the same date share one canvas_data entry. A new date
							// adds an entry with the pixel x computed here.
							var list = canvas_data_list.Find(rep1 => rep1.time == date_time);
							if (list != null)
							{
								
								list.sub_list.Add(new sub_data(btntype.Q,send_value));
							}
							else
							{
									   
								canvas_data_list.Add(new canvas_data(date_time, x.X, btntype.Q, send_value));

							}

						}
						catch {
						    }

					}
				}
				// Sorted newest first, because fill_qxzl_data_to_dable writes rows in list order.
				qxzl_item_data_list.Sort((rep1,rep2)=>{
					if(rep1.time>rep2.time)
					{return -1;}
					else if(rep1.time==rep2.time)
					{return 0;}
					else
					{return 1;}
				});
                        }
		}
			/// <summary>
			/// Each line needs at least four '|'-separated fields. Shorter lines, such as an empty
			/// one after the last '\n', are skipped. Field 0 is the date, 1 the count, 2 the type
			/// and 3 the ratio.
			/// </summary>
			void init_q_data(string buff)
			{
					string[] lines=buff.Split('\n');
					int count=0;
					psgss_datagrid.ItemsSource = null;
					foreach(var tmp in lines)
					{
						try {
						string[] items=tmp.Split('|');
						if(items.Length<4)
						{
							continue;
						}
						// count only indexes rows added by this loop. Rows land at the right index
						// only when the table starts empty, which start_all_request ensures on a
						// security change.
						psgss_datatable.Rows.Add();
						var row=psgss_datatable.Rows[count];
						row[_DATE]=new item_data_value(items[0],"Brush.Text");
						row[_COUNT]=new item_data_value (items [1],"Brush.Text");
						row[_RATIO]=new item_data_value (items [3],"Brush.Text");
						row[_TYPE]=new item_data_value (items [2],"Brush.Text");
						count++;
						}
						catch {
							
						}
					}
					psgss_datagrid.ItemsSource =psgss_datatable.DefaultView;
						
			}
		/// <summary>
		/// Takes the date only from the first child of the first /finance/item node, and ignores
		/// later items. A failure in loading the XML, finding the node or parsing the date is
		/// absorbed by the catch, leaving no bang marker. Parsing and snapping run outside _sync;
		/// only the list update is locked.
		/// </summary>
		void init_bang_data(InfoServerFileReplyData reply) 
		{	

			string time_text = string.Empty;
			try
			{
					string xmldata = reply.data;
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xmldata);
					string xpath_select_string = @"/finance/item";
					time_text = doc.SelectNodes(xpath_select_string)[0].FirstChild.InnerText;
					bang_time = DateTime.ParseExact(time_text, "yyyyMMdd", CultureInfo.CurrentCulture);
					
					var x = polyline_point_to_drawing_point(bang_time);

					var realtime=parent_canvas.axis_x.index_to_value((int)x.Y);
					if(realtime!=bang_time && x.Y>0)
					{
						bang_time=realtime;
					}
					lock(_sync)
					{
						var list = canvas_data_list.Find(rep1 => rep1.time == bang_time);
						if (list != null)
						{
							
							list.sub_list.Add(new sub_data(btntype.bang, string.Empty));
						}
						else
						{
								   
							canvas_data_list.Add(new canvas_data(bang_time, x.X, btntype.bang, string.Empty));
						}
					}
			}
			catch (Exception )
			{
			}
		}

		/// <summary>
		/// Searches the reply for the first tag pair named after the code, non-greedy, so the match
		/// stops at the first closing tag. Without a match no date can be parsed, and the catch
		/// leaves no zhang marker.
		/// </summary>
		void init_zhang_data(InfoServerFileReplyData reply)
		{
			string time_text = string.Empty;
			try
			{
					string resp_text= reply.data;
					// Uses _security rather than the request's security. for_security has already
					// checked that the two are equal before this runs.
					string secu = _security.code.ToString ();
					string pattern = @"<" + secu + @">(?<time>.*?)</" + secu + @">";
					Match match = Regex.Match(resp_text, pattern);

					if (match.Success)
					{
						time_text = match.Groups["time"].Value;
					}

					zhang_time = DateTime.ParseExact(time_text, "yyyyMMdd", CultureInfo.CurrentCulture);
					var x = polyline_point_to_drawing_point(zhang_time);

					var realtime=parent_canvas.axis_x.index_to_value((int)x.Y);
					if(realtime!=zhang_time && x.Y>0)
					{
						zhang_time=realtime;
					}
					lock(_sync)
					{
						var list = canvas_data_list.Find(rep1 => rep1.time == zhang_time);
						if (list != null)
						{
							
							list.sub_list.Add(new sub_data(btntype.zhang, string.Empty));
						}
						else
						{
								   
							canvas_data_list.Add(new canvas_data(zhang_time, x.X, btntype.zhang, string.Empty));
						}
					}
			}
			catch (Exception )
			{
				
			}
		}
		/// <summary>
		/// Unlike bang, the whole parse runs under _sync, because it also fills cai_item_data_list,
		/// which fill_cai_data_to_table reads. The first item's date places the marker. Then each
		/// item becomes a table entry, with the date from its first child, the title from its
		/// second child and the URL from its last child.
		/// </summary>
		void init_cai_data(InfoServerFileReplyData reply) 
		{	

			string time_text = string.Empty;
			try
			{
					lock(_sync)
					{

					string xmldata = reply.data;
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xmldata);
					string xpath_select_string = @"/finance/item";
					var  items =doc.SelectNodes(xpath_select_string);
					time_text = items[0].FirstChild.InnerText;
					cai_time = DateTime.ParseExact(time_text, "yyyyMMdd", CultureInfo.CurrentCulture);
					var x = polyline_point_to_drawing_point(cai_time);


					var realtime=parent_canvas.axis_x.index_to_value((int)x.Y);
					if(realtime!=cai_time && x.Y>0)
					{
						cai_time=realtime;
					}
					var list = canvas_data_list.Find(rep1 => rep1.time == cai_time);
					if (list != null)
					{
						
						list.sub_list.Add(new sub_data(btntype.cai, string.Empty));
					}
					else
					{
							   
						canvas_data_list.Add(new canvas_data(cai_time, x.X, btntype.cai, string.Empty));
					}
				
					foreach (XmlNode node in items)
						{
							var element = (XmlElement)node;
							string title=node.FirstChild.NextSibling.InnerText;
							// Each item has its own try, so a bad date skips only that item. A
							// failure before this loop, such as an empty item list, drops the
							// whole reply.
							try
							{
								var time=DateTime.ParseExact(node.FirstChild.InnerText,"yyyyMMdd",CultureInfo.CurrentCulture);
								string url=node.LastChild.InnerText;
								var newsitem=new cai_item_data(title,time,url);
								cai_item_data_list.Add(newsitem);
							}
							catch
							{

							}
						}
					
				}

			}
			catch (Exception )
			{
			}
		}

			void init_L_data(CandleReplyData reply)
			{

				foreach (var row in reply.data)
				{
					FieldValue time = FieldValue.bad_value, lvalue = FieldValue.bad_value,ref_value=FieldValue.bad_value;
					row.TryGetValue(QuoteFields.date_time, out time);
					row.TryGetValue(QuoteFields.DQLTG2, out lvalue);
					row.TryGetValue(QuoteFields.DQLTG3, out ref_value);
					if ((!time.Equals(FieldValue.bad_value)) && (time.ValueAs<int>() >= 0)
						&& (!lvalue.Equals(FieldValue.bad_value))&&(!ref_value.Equals(FieldValue.bad_value)))
					{
						try {
							var date_time = DateTime.ParseExact(time.ValueAs<string>(), "yyyyMMdd", CultureInfo.CurrentCulture);
							long l = ref_value.ValueAs<long>();
							var last_date_time =DateTime.ParseExact(lvalue.ValueAs<string>(),"yyyyMMdd",CultureInfo.CurrentCulture);
							

							L_item_data_list.Add(new l_item_data(date_time, l,last_date_time));

						}
						catch {
						    }

					}
				}
			}

			/// <summary>
			/// Converts the caller's dictionary into l_item_data entries (date, change as long,
			/// previous date), sorts them oldest first and passes them to calac_L_data.
			/// </summary>
			public  void Draw_L(Security cursecurity, Dictionary<DateTime, L> dic_time_to_DQLTG)
			{
				List<l_item_data> DQLTG_list = new List<l_item_data> ();

	

				foreach (var item in dic_time_to_DQLTG) {
					DQLTG_list.Add (new l_item_data (item.Key,(long)item.Value.l_changed,item.Value.last_time));
				}

				// Ascending order matters, because calac_L_data marks every entry except the one
				// at index 0.
				DQLTG_list.Sort ((rep1,rep2)=>{
					if(rep1.time>rep2.time)
					{return 1;}
					else if(rep1.time==rep2.time)
					{return 0;}
					else
					{return -1;}
				});

				calac_L_data (DQLTG_list);
			}
		#endregion

		#region get current_effect

		/// <summary>
		/// Builds a 13x13 Q marker whose tooltip shows a fixed title above the tip text. A click
		/// opens Q_tabcontrol in a 390x340 window only while it has no parent, since a WPF element
		/// can belong to one parent at a time. e.Handled keeps the click from going further.
		/// </summary>
		private Label new_Q_lab(DateTime dt,string tip)
		{

			var toolTip=new DockPanel{
					LastChildFill=true,	
					
				};
							
			Label title_label=new Label{Content="除权标识"};
			DockPanel.SetDock(title_label,Dock.Top);
			toolTip.Children.Add(title_label);

			Label tip_label = new Label { Content = tip };
			DockPanel.SetDock(tip_label, Dock.Top);
			toolTip.Children.Add(tip_label);

			var img=new Image();
						img.Source=img_Q;



				var lab=new Label{
						BorderThickness = new Thickness(1,1,1,1),
		                BorderBrush=Brushes.Transparent,
						ToolTip	=toolTip,
						Padding=new Thickness(0),
						Width=13,
						Height=13,
						Content=img,
						HorizontalContentAlignment=HorizontalAlignment.Center,
				};

				lab.PreviewMouseLeftButtonDown+=(sender,e)=>{
					if(Q_tabcontrol.Parent==null)
					{
						new web_windows_show().show_Q_window(this,Q_tabcontrol,390.0,340.0,true);
					}
					e.Handled=true;
				};

			return lab;
		}

		/// <summary>
		/// Hidden unless candle_period is Periods.day. The click builds a page URL from bang_URL,
		/// the current code and bang_time as yyyyMMdd, so it uses the snapped date rather than dt.
		/// </summary>
		private Label new_bang_lab(DateTime dt)
		{
			var toolTip=new DockPanel{
					LastChildFill=true,	
					
				};
				Label title_label=new Label{Content="点击查看龙虎榜消息"};
				DockPanel.SetDock(title_label,Dock.Top);
				toolTip.Children.Add(title_label);
			var img=new Image{
					Source=img_bang
				};	
				var lab=new Label{
						Content=img,VerticalContentAlignment=VerticalAlignment.Center,
						HorizontalContentAlignment=HorizontalAlignment.Center,
						ToolTip=toolTip,Visibility=Visibility.Hidden,Padding=new Thickness(0),
					Background=Brushes.Transparent
				};

				lab.PreviewMouseLeftButtonDown+=(sender,e)=>{
					


						var URL=bang_URL+_security.code.ToString()+@"/date/"+bang_time.ToString("yyyyMMdd")+"/nohead";

					web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this,URL,943,600.0,true);

				
				};

				if(candle_period==Periods.day)
				{
					lab.Visibility=Visibility.Visible;
				}


			return lab;
		}
		/// <summary>
		/// Follows the same visibility rule as bang. The click opens a 565x510 page built from the
		/// code alone, with no date.
		/// </summary>
		private Label new_zhang_lab(DateTime dt)
		{
			var toolTip=new DockPanel{
					LastChildFill=true,	
					
				};
				Label title_label=new Label{Content="点击查看涨停分析"};
				DockPanel.SetDock(title_label,Dock.Top);
				toolTip.Children.Add(title_label);
			var img=new Image{
					Source=img_zhang
				};
				var lab=new Label{
				Content=img,	Visibility=Visibility.Hidden,
						ToolTip=toolTip,Padding=new Thickness(0),
					Background=Brushes.Transparent
				};
				lab.PreviewMouseLeftButtonDown+=(sender,e)=>{

						var _url=@"http://qd.stockdesk.example/client/lhb/index.php?code="+_security.code.ToString()+"&op=2";

					web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this,_url,565.0,510.0,true);
					e.Handled=true;




				};
				if(candle_period==Periods.day)
				{
					lab.Visibility=Visibility.Visible;
				}
			return lab;
		}
		/// <summary>
		/// Opens cai_datagrid in a 355x255 window. The Parent check keeps a grid that is already
		/// shown from being placed in a second window.
		/// </summary>
		private Label new_cai_lab(DateTime dt)
		{
			var toolTip=new DockPanel{
					LastChildFill=true,	
					
				};
				Label title_label=new Label{Content="点击查看全部财报消息"};
				DockPanel.SetDock(title_label,Dock.Top);
				toolTip.Children.Add(title_label);
			var img=new Image{
					Source=img_cai
				};	
				var lab=new Label{
						Content=img,VerticalContentAlignment=VerticalAlignment.Center,
						HorizontalContentAlignment=HorizontalAlignment.Center,
						Visibility=Visibility.Hidden,ToolTip=toolTip,
						Padding=new Thickness(0),
					Background=Brushes.Transparent
				};
				lab.PreviewMouseLeftButtonDown+=(sender,e)=>{

					if(cai_datagrid.Parent==null)
					{
						new web_windows_show().show_cai_window(this,cai_datagrid,355,255,true);
					}	
					e.Handled=true;

				};

				if(candle_period==Periods.day)
				{
					lab.Visibility=Visibility.Visible;
				}

			return lab;
		}
			private void rest_zhen_position(DateTime dt)
			{
			}

			/// <summary>
			/// The image follows the sign word that get_str writes. A tip built with changed &gt;=
			/// 0 contains the word tested here and picks img_LBLUE; a negative change picks
			/// img_LRED.
			/// </summary>
			private Label new_L_lab(DateTime dt,string tip)
			{

				var toolTip=new DockPanel{
					LastChildFill=true,	
				};

				Label title_label=new Label{Content="实际流通股变动"};
				DockPanel.SetDock(title_label,Dock.Top);
				toolTip.Children.Add(title_label);

				Label tip_label = new Label { Content = "实际流通股"+tip };
				DockPanel.SetDock(tip_label, Dock.Top);
				toolTip.Children.Add(tip_label);

				var img=new Image();

				img.Source=tip.Contains("增加") ? img_LBLUE:img_LRED;



				var lab=new Label{
					BorderThickness = new Thickness(1,1,1,1),
					BorderBrush=Brushes.Transparent,
					ToolTip	=toolTip,
					Padding=new Thickness(0,0,0,0),
					Width=13,
					Height=13,
					Content=img,
					Background=Brushes.Transparent,
					HorizontalContentAlignment=HorizontalAlignment.Center,
				};

	

				return lab;
			}
		#endregion
		
		#region 重新计算 绘图组件
			/// <summary>
			/// Rebuilds the L sub-entries under _sync. L entries are first removed from existing
			/// markers. Then each entry from index 1 on is added at its own date, with a tip from
			/// get_str. Entry 0 only serves as the oldest point and gets no marker, so a list of
			/// zero or one entries adds nothing. Dates are matched exactly and are not snapped to
			/// bar times the way init_Q_data snaps them.
			/// </summary>
			private void calac_L_data(List<l_item_data> l_list)
			{
				lock(_sync)
				{

			
				foreach(var item in canvas_data_list)
				{
					for(int i=0;i<item.sub_list.Count;i++)
					{
						if(item.sub_list[i].sub_type==btntype.L)
						{
							item.sub_list.Remove(item.sub_list[i]);
						}
					}
				}

					for (int i = 0; i + 1 < l_list.Count; i++)
				{
					var x = polyline_point_to_drawing_point(l_list[i+1].time);
					var list = canvas_data_list.Find(rep1 => rep1.time == l_list[i+1].time);
						if (list != null)
						{
							
							list.sub_list.Add(new sub_data(btntype.L, get_str(l_list[i+1].changed,l_list[i+1].lasttime)));
						}
						else
						{
								   
							canvas_data_list.Add(new canvas_data(l_list[i+1].time, x.X, btntype.L,get_str (l_list[i+1].changed,l_list[i+1].lasttime)));
						}
				}
				
				

				}
			}
			


			int overlapping_flag=0;
			int candle_count=0;
	        /// <summary>
	        /// Rebuilds main_canva from canvas_data_list under _sync, oldest date first. Each entry
	        /// gets a DockPanel at top 6 and left x - 8. Its first button goes straight into the
	        /// panel, and later buttons sit in the hidden c_own panel, which appears on hover. Any
	        /// exception ends the rebuild quietly and keeps what was already drawn.
	        /// </summary>
	        private void do_effect()
	        {
				lock(_sync)
				try
				{
					overlapping_flag=0;
					main_canva.Children.Clear();
				canvas_data_list.Sort((rep1,rep2)=>{
					if(rep1.time>rep2.time)
					{return 1;}
					else if(rep1.time==rep2.time)
					{return 0;}
					else
					{return -1;}
				});
					List<time_data> list = new List<time_data> ();
				foreach (var item in canvas_data_list)
				{
					// The position is recomputed from item.time on every redraw, so it follows the
					// current axis layout and bar widths.
					var pt=polyline_point_to_drawing_point(item.time);

					// find_time is the bar time at this index. list records which bar times
					// already have a group drawn.
					var find_time=parent_canvas.axis_x.index_to_value((int)pt.Y);

					var dokpanle=new DockPanel{LastChildFill=true,
					Background=Brushes.Transparent};

					var c_own=new DockPanel{
						LastChildFill=true,
						Background=Brushes.Transparent,
						Visibility=Visibility.Hidden,
						};

					Canvas.SetTop(dokpanle,6);
					
					Canvas.SetLeft (dokpanle,pt.X-8);	

					DockPanel.SetDock(c_own,Dock.Right);
					dokpanle.Children.Add(c_own);

						main_canva.Children.Add (dokpanle);

					if(item.sub_list.Count>=1)
					{
					item.sort();
					var first_item=item.sub_list.First();

					// An entry draws no buttons when its bar time is already in list and its first
					// button is L or Q. Other first types always get buttons. For example, if an L
					// entry and a Q entry map to the same bar, the later of the two in sorted
					// order stays empty.
					if (list.Find (re=> re.time== find_time)==null ||  (first_item.sub_type!=btntype.L  &&  first_item.sub_type  !=  btntype.Q))
					{
					list.Add (new time_data (find_time,first_item.sub_type));

						// The highlight border is added to main_canva only for groups with more
						// than one button. It shows only for day periods and swaps places with
						// c_own on hover.
						var boder=new Border{
							Width=16,
							Height=16,
							Opacity=1,
							ClipToBounds=true,
							Visibility=Visibility.Hidden
						};

						boder.SetBackgroundKey("Brush.FlashRise");

						if(candle_period==Periods.day)
						{
							boder.Visibility=Visibility.Visible;
						}

						Panel.SetZIndex(boder,-10);
						Canvas.SetTop (boder, 3);
						Canvas.SetLeft (boder,pt.X-8+2);


					foreach (var list_item in item.sub_list)
					{
						var ement_lab = get_btn (item.time, list_item.sub_type, list_item.tip);

					if (ement_lab!=null)
					{
						// Reference comparison: the first sub_data after item.sort() goes into the
						// DockPanel itself, and the rest go into c_own.
						if (list_item == item.sub_list [0])
						{
							int zindex = Panel.GetZIndex (dokpanle); 
						if(item.sub_list.Count>1)
						{
							// With several buttons, a Q first button shows img_QEx instead of
							// img_Q, with no border.
							if(list_item.sub_type==btntype.Q)
							{
								Image img=new Image{
									Width=13,Height=13,Stretch=Stretch.Uniform
								};
								img.Source = img_QEx;
								ement_lab.Content=img;
								ement_lab.BorderThickness = new Thickness(0);
							}

								ement_lab.SetBackgroundKey("Brush.Mask");

							dokpanle.MouseEnter+=(sender,e)=>
							{
								c_own.Visibility=Visibility.Visible;
									boder.Visibility=Visibility.Hidden;
							// If the expanded row would pass the plot area's right edge, the panel
							// moves left by the width of the extra buttons. Example: right edge
							// 800, x 780, three buttons 13 wide. Since 20 < 39, left becomes 780 -
							// 8 - 26 = 746, and MouseLeave puts it back at 772.
							if(parent_canvas.plot_area.BottomRight.X-pt.X<item.sub_list.Count*ement_lab.ActualWidth)
							{
								Canvas.SetLeft(dokpanle,pt.X-8-(item.sub_list.Count-1)*ement_lab.ActualWidth);
							}
							};

						dokpanle.MouseLeave+=(sender,e)=>
						{
							c_own.Visibility=Visibility.Hidden;
								boder.Visibility=Visibility.Visible;
							Canvas.SetLeft(dokpanle,pt.X-8);
						};
						main_canva.Children.Add (boder);
						}
							// A hovered group rises to ZIndex 1000 so its expanded buttons draw
							// over neighbouring groups, then returns to the saved value on
							// MouseLeave.
							dokpanle.MouseEnter+=(sender,e)=>
							{
								Panel.SetZIndex(dokpanle,1000);
							};

							dokpanle.MouseLeave+=(sender,e)=>
							{
								Panel.SetZIndex(dokpanle,zindex);
							};
								
							// get_btn builds a fresh Label on every call, so these checks only
							// stop an element that already has a parent from being added again.
							if(!dokpanle.Children.Contains(ement_lab)&&ement_lab.Parent==null)
							{
						dokpanle.Children.Add (ement_lab);
							}
							
						} 
						else
						{

							DockPanel.SetDock (ement_lab, Dock.Left);
							ement_lab.Margin = new Thickness (2, 0, 0, 0);
							if(!c_own.Children.Contains(ement_lab)&&ement_lab.Parent==null)
							{
							c_own.Children.Add (ement_lab);
							}
						}
							
	

					}
					}//foreach
					}//foreach_if
					}
				}//foreach
					}
				catch (Exception )
				{
				}
	        }

	        /// <summary>
	        /// Maps each btntype to its label factory. Any other type returns null, and do_effect
	        /// skips null.
	        /// </summary>
	        private Label get_btn(DateTime dt,btntype type, string tip)
		{
			if(type==btntype.Q)
			{
				return new_Q_lab(dt,tip);
			}
			else if(type==btntype.bang)
			{
				return new_bang_lab(dt);
			}
			else if(type==btntype.zhang)
			{
				return new_zhang_lab(dt);
			}
				else if(type==btntype.cai)
			{
				    return new_cai_lab(dt);
			}
			else if(type==btntype.L)
			{
				return new_L_lab(dt,tip);
			}

			return null;
		}
	        private int get_canvas_index(btntype type)
		{
			if(type==btntype.Q)
			{
				return 6;
			}
			else if(type==btntype.bang)
			{
				return 5;
			}
			else if(type==btntype.zhang)
			{
				return 4;
			}
				else if(type==btntype.cai)
			{
					return 3;
			}
			else if(type==btntype.L)
			{
				return 1;
			}

			return 0;
		}

			/// <summary>
			/// Builds the L tip from the previous date, a sign word chosen by changed &gt;= 0, and
			/// the absolute change. Below 10000 the exact count is shown. Otherwise long division
			/// truncates to the larger unit: -25000 shows 2 and drops the 5000, while 9999 shows
			/// 9999.
			/// </summary>
			private string get_str(long changed, DateTime lasttime)
			{
				var res = Math.Abs(changed) / 10000;
				if (Math.Abs(changed) < 10000) {
					return "较" + lasttime.ToString ("yyyy年MM月dd日") + (changed >= 0 ? "增加" : "减少") +Math.Abs(changed).ToString()  + "股";
				}

				return "较" + lasttime.ToString ("yyyy年MM月dd日") + (changed >= 0 ? "增加" : "减少") +res.ToString()  + "万股";
			}
		#endregion

		#region init_start
			#region quotation
			/// <summary>
			/// Not wrapped in for_security. Instead it returns early when the reply has no entry
			/// for the current _security. The tab control's Tag is set on the UI thread to the name
			/// followed by the code in parentheses.
			/// </summary>
			private void handle_quotation_code_name(Requestor req, ReplyData data)
			{
				var reply = data as RealtimeReplyData;
				GC_Timer_Instance.GetInstance().AddNewRequest(req);
				if (!reply.data.ContainsKey(_security))
				{
					return;
				}

				string code_name = reply.data[_security][QuoteFields.security_name].ValueAs<string>();
				_codename=code_name;
				Dispatcher.BeginInvoke((Action)(()=>{
						Q_tabcontrol.Tag=code_name+ "("+_security.code.ToString()+")";
				}));
			}
			#endregion


			/// <summary>
			/// Entry point, called with the chart's current security, series layout, period and L
			/// data. A new security triggers a full reset and fresh requests. The same security
			/// only recomputes L markers and redraws, which picks up new bar widths and the new
			/// period. calac_L_data and do_effect lock _sync again, which is allowed because
			/// Monitor locks are reentrant on the same thread.
			/// </summary>
			public void start_all_request(Security currentsecurity,ViewableModule parent_module,
			                              candle_series_data series_data,Period per,RightArgs _right, Dictionary<DateTime,L> dic_time_to_DQLTG)
			{
				lock(_sync)
				{
					stick_width=series_data.stick_width;
					stick_interval=series_data.stick_interval;
					candle_period=per;
				// Markers are drawn only for the listed markets and only while the control is
				// visible. Otherwise the strip is cleared; _security is kept only while visible,
				// so showing the control again reloads its data.
				if(!currentsecurity.market.IsOneOf(new Market[]{ Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.ShanghaiFund, Markets.ShenzhenFund }) || !IsVisible)
				{
					main_canva.Children.Clear();
					_security=IsVisible ? currentsecurity : Security.bad_value;
					return;
				}


				if(_security!=currentsecurity)
				{
						canvas_data_list.Clear();
						
						// The top margin puts the strip's bottom on the plot area's bottom edge: a
						// bottom of 400 with a height of 23 gives a top of 377.
						Margin=new Thickness(0,_parent_canvas.plot_area.BottomLeft.Y-canvas_height,0,0);
						_security=currentsecurity;
						qxzl_item_data_list.Clear();
						cai_item_data_list.Clear();
					    L_item_data_list.Clear();
					    cai_datatable.Rows.Clear();
					    qxzl_datatable.Rows.Clear();
					    psgss_datatable.Rows.Clear();

					var request_fileds = new List<Field> {
						QuoteFields.security_name,
					};
					var request = new RealtimeRequestArgs(new[] { _security }, request_fileds);
					DataService.Current.Provider.SendRequest(request).RequestReplied(handle_quotation_code_name);

					// Draw_L runs at once. Each of the four replies that follow adds its own
					// markers and redraws on its own.
					overlapping_flag=0;
					Draw_L(currentsecurity,dic_time_to_DQLTG);
					request_bang(currentsecurity,parent_module);
					request_zhang(currentsecurity,parent_module);
					request_cai(currentsecurity,parent_module);
					request_Q(currentsecurity,parent_module);
				}
				else
				{
					Draw_L(currentsecurity,dic_time_to_DQLTG);
					do_effect();
				}


				}
	        }




			#region init_datatable
		
			/// <summary>
			/// Shared grid setup; type selects gridlines, headers and, for cai, double-click
			/// handling. The AutoGeneratingColumn handler is attached before ItemsSource is set, so
			/// it is in place for the columns the grid generates from the table.
			/// </summary>
			private void init_data_grid(DataGrid datagrid, DataTable datatable,string type)
			{
				datagrid.IsReadOnly = true;
				datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
				datagrid.AutoGenerateColumns = true;
				datagrid.SelectionMode = DataGridSelectionMode.Single;
				datagrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
				datagrid.SetBackgroundKey("Brush.Module");
				
				if (type == "qxzl")
				{
					datagrid.GridLinesVisibility=DataGridGridLinesVisibility.None;
					datagrid.HeadersVisibility=DataGridHeadersVisibility.None;
				}
				else if (type == "cai")
				{
					 datagrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
				 	datagrid.HeadersVisibility = DataGridHeadersVisibility.All;
					// Double-clicking a cai row closes the hosting window when the grid is that
					// window's direct child, then sends keyboard event 121 through
					// OS.SendKeyboardEvent.
					datagrid.PreviewMouseDoubleClick += (sender,e) =>
					{
					var parent_window=datagrid.Parent as WeldalioWindow;
					if(parent_window!=null)
					{	
						parent_window.Close();
					}
					OS.SendKeyboardEvent(121,	0,0,0);
					e.Handled=true;	
				};
				}
				else if (type=="psgss")
				{
					datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
						datagrid.HeadersVisibility = DataGridHeadersVisibility.All;
				}
				
				datagrid.BorderThickness = new Thickness (0, 1, 1, 0);
				

				// Replaces each generated column with a text column bound to the column name and
				// given a centered header. Width and alignment are picked by name, and the cell
				// foreground is bound through event_color_convert with type_id 0.
				datagrid.AutoGeneratingColumn+=	(sender,e)=>
				{
					var col = new DataGridTextColumn();
					var cellstyle=Theme.MakeCellStyleCopy();
					var textstyle= new Style(typeof(TextBlock));
					textstyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty,VerticalAlignment.Center));
					var binding = new  Binding ( e.PropertyName);
					col.Binding=binding;
					var colhead = new DataGridColumnHeader{
                                      Content =(string)e.PropertyName
					};
					colhead.SetValue(Control.HorizontalContentAlignmentProperty,HorizontalAlignment.Center);

					if (e.PropertyName == _TITLE)
					{
						textstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty,TextAlignment.Left));
					col.Width=new  DataGridLength (220d);
					}
					else if (e.PropertyName == _TIME)
					{
					col.Width=new  DataGridLength (120d);
							textstyle.Setters.Add( new Setter(TextBlock.TextAlignmentProperty,TextAlignment.Center));
					}
					else if (e.PropertyName == _QXZL)
					{
						textstyle.Setters.Add (new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
						col.Width=new DataGridLength (370d);
					}
					else if (e.PropertyName == _DATE)
					{
						textstyle.Setters.Add (new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
						col.Width=new DataGridLength (90);
					}
					else if (e.PropertyName == _COUNT)
					{
						textstyle.Setters.Add (new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
						col.Width=new DataGridLength (80);
					}
					else if (e.PropertyName == _RATIO)
					{
						textstyle.Setters.Add (new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
						col.Width=new DataGridLength (80);
					}
					else if (e.PropertyName == _TYPE)
					{
						textstyle.Setters.Add (new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
					}


					col.Header=colhead;

					var colbinding = new Binding(e.PropertyName);
					var coverter = new event_color_convert();
					colbinding.Converter=coverter;
					coverter.type_id=0;

					cellstyle.Setters.Add(new Setter(DataGridColumnHeader.ForegroundProperty,colbinding));
					col.CellStyle=cellstyle;
					
					col.ElementStyle=textstyle;
					e.Column=col;
					
				};

				// Spreads the height over whole rows of about row_height. A height of 202 gives
				// 200 / 25 = 8 rows of 25; a height of 112 gives 4 rows of 27.5. Below 27, no
				// whole row fits and RowHeight is left alone.
				datagrid.SizeChanged+=(sender,e)=>
							{
								double rect=datagrid.ActualHeight-2;
					
					if(((int)(rect/row_height))!= 0)
					{
						datagrid.RowHeight=rect/((int)(rect/row_height));
					}
							};

				datagrid.ItemsSource=datatable.DefaultView;
				
			}
			
		
			/// <summary>
			/// Column names double as the property names the grid binds to, so they must match the
			/// names tested in init_data_grid's AutoGeneratingColumn handler. Every column holds
			/// item_data_value.
			/// </summary>
			private void init_data_table(System.Data.DataTable datatable, string type)
			{
				if (type == "cai")
				{
					var c1= new DataColumn(_TITLE,typeof(item_data_value));
					
					datatable.Columns.Add(c1);
					var c4= new DataColumn(_TIME,typeof(item_data_value));
					
					datatable.Columns.Add(c4);
					
				}
				else if (type == "qxzl")
				{
					var QXZL_column=new DataColumn(_QXZL,typeof(item_data_value));
					datatable.Columns.Add(QXZL_column);
				}
				else if (type=="psgss")
				{
					var DATE_column=new DataColumn(_DATE,typeof(item_data_value));
					var COUNT_column=new DataColumn(_COUNT,typeof(item_data_value));
					var RATIO_column=new DataColumn(_RATIO,typeof(item_data_value));
					var TYPE_column=new DataColumn(_TYPE,typeof(item_data_value));
					
					datatable.Columns.Add(DATE_column);
					datatable.Columns.Add(COUNT_column);
					datatable.Columns.Add(RATIO_column);
					datatable.Columns.Add(TYPE_column);

				}
				datatable.Rows.Clear();
			}
			
			
			/// <summary>
			/// Appends one row per item in list order. As in init_q_data, the count index assumes
			/// the table started empty.
			/// </summary>
			void fill_qxzl_data_to_dable(List<qxzl_item_data> qxzl_list) 
			{
				int count=0;
				qxzl_datagrid.ItemsSource = null;
				foreach (var node in qxzl_list)
				{
					qxzl_datatable.Rows.Add();
					qxzl_datatable.Rows[count][_QXZL]=new item_data_value(node.text,"Brush.Text");
					count++;
				}
				qxzl_datagrid.ItemsSource = qxzl_datatable.DefaultView;
			}
			
			/// <summary>
			/// Runs under _sync because init_cai_data fills the same list under that lock. Dates
			/// are shown as yyyy-MM-dd.
			/// </summary>
			void fill_cai_data_to_table()
			{
				lock(_sync)
				{
				int count=0;
				cai_datagrid.ItemsSource = null;
				foreach (var node in cai_item_data_list)
				{
					cai_datatable.Rows.Add();
					var row=cai_datatable.Rows[count];
					insert_to_dr(row,node.title,node.time.ToString("yyyy-MM-dd"),node.url);
					count++;
					}
				cai_datagrid.ItemsSource = cai_datatable.DefaultView;
				}
			}
			
			/// <summary>
			/// Both cells carry the Brush.Text key. The column's foreground binding passes each
			/// cell value to event_color_convert.
			/// </summary>
			void insert_to_dr(System.Data.DataRow dr,String title,String time,string url) 
			{
				
			   dr[_TITLE]=new item_data_value(title,"Brush.Text");
			   
				dr[_TIME]=new item_data_value(time,"Brush.Text");
			}
			
			#endregion


					#region Utility_function

						/// <summary>
						/// Returns the pixel x in X and the bar index in Y. A date not on the axis
						/// (index -1) gives a far-off x of 10000 and Y -1, which callers test
						/// before snapping. Otherwise x = Misc.fix_position_value(index *
						/// (stick_width + stick_interval) + default_margin_x + stick_width / 2) +
						/// plot left. For example, index 10, width 5, gap 2 and margin 3 give
						/// fix_position_value(75.5) before the plot left is added.
						/// </summary>
						public Point polyline_point_to_drawing_point(DateTime dt)
						{
							var  tl=parent_canvas.plot_area.TopLeft;
							var index=parent_canvas.axis_x.value_to_index1(dt);

							if(index==-1)
							{
								return new Point(10000,index);
							}
							return new Point( Misc.fix_position_value ((index*(stick_width+stick_interval))+
											parent_canvas.default_margin_x+(stick_width/2))+tl.X ,index);
	}

					private int visable_count()
					{
							return 	parent_canvas.axis_x.get_count();
					}

						public string get_end_time_by_period(DateTime date_time,Period candle_period)
						{
							// Minute periods use the Helpers.to_garvitia_time form. All other periods
							// use yyyyMMdd.
							if(candle_period == Periods.one_min || candle_period == Periods.five_min || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min)
							{
							return Helpers.to_garvitia_time(date_time).ToString();
							}
							return date_time.ToString ("yyyyMMdd");
						}
					#endregion
		#endregion
	}
}
