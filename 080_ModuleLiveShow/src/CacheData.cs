/*
 * Holds shared state and helpers for the live-show module. It copies fields from JSON reply tokens
 * into Anchor and AnchorMessage objects, checks HTTP replies for a zero errorCode, and loads
 * pictures from web addresses or the program folder. It also turns message HTML into mixed text in
 * a TextBlock. The Match methods strip anchor, img and span tags from a message, keep the text
 * each tag carried, and append that text to the shared ImgAndCodeList. ReplaceExpression then
 * splits the message on those entries, drawing emoji pictures from ExpressionManger or clickable
 * blue labels that open a web address or look up a stock code and go to the quotation page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using System.Windows.Interop;
using Newtonsoft.Json.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;

namespace Module.LiveShow
{
    /// <summary>
    /// Static only, so every list, brush and field below is one instance shared by all callers in
    /// the process.
    /// </summary>
    public static class LiveShowCacheData
    {
        /// <summary>
        /// 从字符流中获取每个主播的数据
        /// </summary>
        /// <param name="chor"></param>
        /// <param name="item"></param>
        /// <param name="ListAnchor"></param>
        public static void analysis_anchor_json(Anchor chor, JToken item, List<Anchor> ListAnchor)
        {
            string path_order = "";
            // Keeps the text after the last dot of the token's JSON path, so a property at
            // data.list[0].memberNum yields memberNum; a top-level property with no dot keeps its
            // whole path. Each branch then copies item.First, the property's value, as text. Names
            // match case-sensitively, and an unknown name changes nothing.
            path_order = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            if (path_order.Equals("memberNum"))
            {
                chor.CircleMemberNum = item.First.ToString();
            }
            else if (path_order.Equals("name"))
            {
                chor.CircleName = item.First.ToString();
            }
            else if (path_order.Equals("img"))
            {
                chor.AvatarUrl = item.First.ToString();
            }
            else if (path_order.Equals("creator"))
            {
                chor.AnChorUserID = item.First.ToString();
            }
            else if (path_order.Equals("key"))
            {
                chor.GetPopularityKey = item.First.ToString();
            }
            else if (path_order.Equals("nickname"))
            {
                chor.Nickname = item.First.ToString();
            }
            else if (path_order.Equals("avatar"))
            {
                chor.AnchorAvatarUrl = item.First.ToString();
            }
            else if (path_order.Equals("brokerageName"))
            {
                chor.CertificatedTitle = item.First.ToString();
            }
            else if (path_order.Equals("marks"))
            {
                chor.KeyTags = item.First.ToString();
            }
            else if (path_order.Equals("intro"))
            {
                chor.Introduction = item.First.ToString();
            }
            else if (path_order.Equals("joinAccess"))
            {
                chor.JoinAccess = item.First.ToString();
            }
            else if (path_order.Equals("browseAccess"))
            {
                chor.BrowserAcess = item.First.ToString();
            }
            else if (path_order.Equals("isMember"))
            {
                // Lower-cased because Newtonsoft writes a JSON boolean true as "True"; the stored
                // value is then "true".
                chor.IsMember = item.First.ToString().ToLower();
            }
            else if (path_order.Equals("isApplyed"))
            {
                chor.IsApplyed = item.First.ToString();
            }
            else if (path_order.Equals("isMutiLive"))
            {
                chor.IsMutiLive = item.First.ToString();
            }
            else if (path_order.Equals("teamCount"))
            {
                chor.TeamCount = item.First.ToString();
            }
            else if (path_order.Equals("team"))
            {
                // The value is stored as text, so if it is an array the field holds the array's
                // JSON text rather than a list.
                chor.TeamAvatarUrlList = item.First.ToString();
            }
            else if (path_order.Equals("topic"))
            {
                chor.CircleTopic = item.First.ToString();
            }
        }
        /// <summary>
        /// 获取最后发言的数据封装到类中
        /// </summary>
        /// <param name="item"></param>
        /// <param name="anchormsg"></param>
        public static void analysis_anchor_msg(JToken item, AnchorMessage anchormsg)
        {
            string path = "";
            // Same path trimming as analysis_anchor_json; the comparison is ordinal, so the key
            // must be exactly AvatarUrl, with capitals, to fill that field.
            path = item.Path.Substring(item.Path.LastIndexOf(".") + 1);
            if (path.Equals("userId"))
            {
                anchormsg.userId = item.First.ToString();
            }
            else if (path.Equals("AvatarUrl"))
            {
                anchormsg.AvatarUrl = item.First.ToString();
            }
            else if (path.Equals("position"))
            {
                anchormsg.position = item.First.ToString();
            }
            else if (path.Equals("certNo"))
            {
                anchormsg.certNo = item.First.ToString();
            }
            else if (path.Equals("isAce"))
            {
                anchormsg.isAce = item.First.ToString();
            }
            else if (path.Equals("departname"))
            {
                anchormsg.departname = item.First.ToString();
            }
            else if (path.Equals("brokeragename"))
            {
                anchormsg.brokeragename = item.First.ToString();
            }
            else if (path.Equals("location"))
            {
                anchormsg.location = item.First.ToString();
            }
            else if (path.Equals("desc"))
            {
                anchormsg.desc = item.First.ToString();
            }
        }
        /// <summary>
        /// Most of these addresses end in a query parameter such as fid=, key=, cookie=, userid= or
        /// w= with no value, so a caller appends that value before sending. hot_url,
        /// expression_url, picture_url and get_ad_top_circle_url are complete without an appended
        /// value.
        /// </summary>
        public static readonly string my_guanzhu_url = "http://t.community.example/api.php?method=newcircle.getJoinCircle&page=1&cookie=";
        public static readonly string anchor_msg_url = "http://t.community.example/api.php?method=newcircle.getGroupBaseInfo&fid=";
        public static readonly string hot_url = "http://t.community.example/api.php?method=newcircle.getRecommendCircle";
        public static readonly string view_point_url = "http://t.community.example/api.php?method=Live.getLiveList&fid=";
        public static readonly string hot_level_url = "http://bbsclick.community.example/clicks.php?action=get&app=sns&key=";
        public static readonly string friend_interact_url = "http://t.community.example/api.php?method=newcircle.getLiveList&fid=";
        public static readonly string commint_url = "http://t.community.example/api.php?method=newcircle.addLive&fid=";
        public static readonly string join_circle_url = "http://t.community.example/api.php?method=newcircle.joinCircle&fid=";
        public static readonly string exit_circle_url = "http://t.community.example/api.php?method=newcircle.exitCircle&fid=";
        public static readonly string expression_url = "http://s.static.example/sns/require-modules/editor/FaceData.js";
        public static readonly string picture_url = "http://t.community.example/fileupload/index/upload/?apiName=sns&apiCode=0&uploadType=2&waterMark=1&thumbCk=on";
        public static readonly string get_nickname_url = "http://t.community.example/api.php?method=user.getNickName&userid=";//根据userid查询昵称接口
        public static readonly string gei_user_allinfo_url = "http://t.community.example/api.php?method=newcircle.getGroupUsers&fid=";//newcircle.getGroupUsers
        public static readonly string get_user_detail_url = "http://t.community.example/api.php?method=newcircle.getCircleDetail&fid=";//群详情接口
        public static readonly string get_i_wencai_data_url = "http://zx.community.example/i/index/index/app/17/query/";
        public static readonly string get_ad_top_circle_url = "http://sp.community.example/ads/api/get/adinfo/156";//获取顶部栏战友秀广告信息
        public static readonly string i_wencai_url = "http://www.search.example/msgconsule/search?qs=pc_~client~stock~stock~all~xbkhdxxjk&source=client&w=";
        #region 全局变量

        /// <summary>
        /// Static lists shared across the module; any code that can reach the class can replace or
        /// change them.
        /// </summary>
        public static List<AnchorCard> ListMyAnchorCard = new List<AnchorCard>();

        public static List<Anchor> ListMyAnchor = new List<Anchor>();

        public static List<AnchorCard> ListHotAnchorCard = new List<AnchorCard>();

        public static List<Anchor> ListHotAnchor = new List<Anchor>();

        public static List<ViewpointRecord> ListViewPointRecord = new List<ViewpointRecord>();

        public static List<ViewPointData> ListViewPointData = new List<ViewPointData>();

        public static List<InteractionRecord> ListInteractionRecord = new List<InteractionRecord>();

        public static List<InteractionData> ListInteractiontData = new List<InteractionData>();

        /// <summary>
        /// readonly fixes only the list reference; its contents can still be added to or cleared.
        /// </summary>
        public static readonly List<Emoji> normal_emojis = new List<Emoji>();

        public static readonly List<Emoji> panda_emojis = new List<Emoji>();

        // 浅黄色画刷
        public static SolidColorBrush yellow_brush = new SolidColorBrush(Color.FromRgb(240, 248, 136));

        // 蓝色画刷
        public static SolidColorBrush blue_brush = new SolidColorBrush(Color.FromRgb(0, 150, 255));

        /// <summary>
        /// Like the brushes above, these are not frozen, so WPF allows them only on the thread that
        /// first touched this class, normally the UI thread.
        /// </summary>
        public static SolidColorBrush popback = new SolidColorBrush(Color.FromRgb(36, 37, 41));

        public static SolidColorBrush gridlineback = new SolidColorBrush(Color.FromRgb(50, 51, 55));

        public static SolidColorBrush anchorborder = new SolidColorBrush(Color.FromRgb(172, 65, 65));

        public static SolidColorBrush blue_brush2 = new SolidColorBrush(Color.FromRgb(34, 84, 140));

        public static SolidColorBrush iwencai_middle = new SolidColorBrush(Color.FromRgb(0, 102, 255));

        public static SolidColorBrush iwencai_kankong = new SolidColorBrush(Color.FromRgb(153, 204, 102));

        /// <summary>
        /// Filled by MatchRegexCode, MatchRegexImg, MatchRegexTopic and MatchHttpUrl, and read by
        /// ReplaceExpression to know which pieces of a message to draw specially. Entries are only
        /// appended in this class, so text recorded for earlier messages is also matched in later
        /// ones. An entry is empty when its tag held no single text piece.
        /// </summary>
        public static List<string> ImgAndCodeList = new List<string>();

        public static string SecurityName = string.Empty;

        #endregion 全局变量

        #region 广告信息
        /// <summary>
        /// Null until assigned, so readers must check it before indexing.
        /// </summary>
        public static string[] ad_top_circle_fid = null;//广告对应的圈子号

        #endregion

        #region 解析

        /// <summary>
        /// 当http请求成功之后，判断请求是否成功
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static JObject IsHttpRequestSucessfull(ReplyData e)
        {
            try
            {
                // If e is not an http_ReplyData, reply is null and the next line throws. The catch
                // turns that into a null result, as it does for text that is not JSON or has no
                // errorCode.
                Weldalio.Sdk.Quotes.http_ReplyData reply = e as Weldalio.Sdk.Quotes.http_ReplyData;
                if (reply.data.Length > 0)
                {
                    JObject reply_data = JObject.Parse(reply.data);
                    // errorCode is compared as text, so a numeric 0 and a string "0" both pass.
                    // Any other value, or an empty reply body, gives null, and the caller must
                    // treat null as failure.
                    string status_code = reply_data["errorCode"].ToString();
                    if (status_code != "0")
                    {
                        return null;
                    }
                    return reply_data;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static System.Windows.Controls.Image get_Fill_image(string url)
        {
            System.Windows.Media.Imaging.BitmapImage bitMap = new System.Windows.Media.Imaging.BitmapImage();
            Image Atimage = new Image();
            try
            {
                // A relative or malformed url makes the Uri constructor throw, and the method then
                // returns null instead of an Image, so callers must check for null.
                Atimage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(url, UriKind.Absolute));
                Atimage.Stretch = System.Windows.Media.Stretch.Fill;
            }
            catch (Exception)
            {
                Atimage.Stretch = System.Windows.Media.Stretch.Uniform;
                return null;
            }
            return Atimage;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Image get_image(string url)
        {
            Image img = new Image();
            try
            {
                // Downloads synchronously on the calling thread, so the call blocks until the
                // response arrives; any network or decoding error yields null.
                using (System.Net.WebResponse response = System.Net.WebRequest.Create(url).GetResponse())
                using (Stream mystream = response.GetResponseStream())
                {
                    // The GDI+ bitmap is built from the stream while the using blocks still keep
                    // the stream open.
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(System.Drawing.Image.FromStream(mystream));
                    // Converts the GDI+ bitmap to a WPF ImageSource through an HBITMAP handle,
                    // which is deleted once the copy is made.
                    IntPtr hBitmap = bmp.GetHbitmap();
                    // IntPtr.Zero for the palette and an empty Int32Rect copy the whole bitmap
                    // with no palette.
                    System.Windows.Media.ImageSource bf = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    Weldalio.UI.Theming.WinApi.DeleteObject(hBitmap);
                    img.Source = bf;
                    img.Stretch = System.Windows.Media.Stretch.Uniform;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return img;
        }

        /// <summary>
        /// 匹配Code
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string MatchRegexCode(string content)
        {
            //<a(.|\n)*?/a>匹配所有数据
            Regex getimfromget = new Regex("<a(.|\n)*?/a>");
            // The lazy pattern takes each <a up to the first /a>, spanning newlines. For <a
            // data-code="x">600000</a> the inner >.*?< pattern finds one match, >600000<, so the
            // tag is replaced by 600000 and 600000 is recorded. If the tag holds more than one
            // >...< piece, or its text crosses a line break, my stays empty and the tag is simply
            // removed.
            foreach (var im in getimfromget.Matches(content))
            {
                string my = string.Empty;
                // Anchors without data-code are left in the text unchanged.
                if (im.ToString().Contains("data-code="))
                {
                    Regex getim = new Regex(">.*?<");
                    MatchCollection getun = getim.Matches(im.ToString());
                    if (getun.Count == 1)
                    {
                        my = getun[0].ToString().Replace(">", "");
                        my = my.Replace("<", "");
                    }
                    //将标签替换为标签内除<>之间的文本
                    content = content.Replace(im.ToString(), my);
                    // Added even when my is empty; ReplaceExpression skips empty entries.
                    ImgAndCodeList.Add(my);
                }
            }
            return content;
        }

        /// <summary>
        /// 匹配Img
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string MatchRegexImg(string content)
        {
            Regex getimfromget = new Regex("<img(.|\n)*?/>");
            // Pairs with AddXmlExpression. For <img title=src [name]/> the tag contains src and
            // exactly one [...] pair, so it is replaced by [name] and [name] is recorded, which
            // ReplaceExpression later maps back to a picture. An img with no bracketed text, or
            // with two, is removed and leaves an empty entry.
            foreach (var im in getimfromget.Matches(content))
            {
                string my = string.Empty;
                if (im.ToString().Contains("src"))
                {
                    Regex getim = new Regex("\\[.*?\\]");
                    MatchCollection getun = getim.Matches(im.ToString());
                    if (getun.Count == 1)
                    {
                        my = getun[0].ToString();
                    }
                    content = content.Replace(im.ToString(), my);
                    ImgAndCodeList.Add(my);
                }
            }
            return content;
        }

        /// <summary>
        /// 匹配topic
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string MatchRegexTopic(string content)
        {
            Regex getimfromget = new Regex("<span(.|\n)*?</span>");
            // A span whose markup contains topic, such as <span class="topic">#abc#</span>, is
            // replaced by its single #...# text and that text is recorded; spans without the word
            // topic stay as they are.
            foreach (var im in getimfromget.Matches(content))
            {
                string my = string.Empty;
                if (im.ToString().Contains("topic"))
                {
                    Regex getim = new Regex("#.*?#");
                    MatchCollection getun = getim.Matches(im.ToString());
                    if (getun.Count == 1)
                    {
                        my = getun[0].ToString();
                    }
                    content = content.Replace(im.ToString(), my);
                    ImgAndCodeList.Add(my);
                }
            }
            return content;
        }

        /// <summary>
        /// 匹配网址
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string MatchHttpUrl(string content)
        {
            // Unlike MatchRegexCode, no attribute is checked. Every <a followed by one character
            // and href= is replaced by its single >...< text, which is recorded so
            // ReplaceExpression can draw it as a link. This pattern does not cross line breaks.
            Regex getimfromget = new Regex("<a.href=.*?/a>");
            foreach (var im in getimfromget.Matches(content))
            {
                string my = string.Empty;
                Regex getim = new Regex(">.*?<");
                MatchCollection getun = getim.Matches(im.ToString());
                if (getun.Count == 1)
                {
                    my = getun[0].ToString().Replace(">", "");
                    my = my.Replace("<", "");
                }
                //将标签替换为标签内除<>之间的文本
                content = content.Replace(im.ToString(), my);
                ImgAndCodeList.Add(my);
            }
            return content;
        }

        /// <summary>
        /// 替换表情
        /// </summary>
        /// <param name="TextContent"></param>
        /// <param name="content"></param>
        public static void ReplaceExpression(System.Windows.Controls.TextBlock TextContent, string content)
        {
            // index records whether any entry was found, string_list is the text gathered since
            // the last match, and leaven counts the characters read so the last one can be
            // detected.
            bool index = false;
            List<object> temp = new List<object>();
            string string_list = "";//拆分基准字符串，用于字符串替换
            string[] TempStr;//拼接后的字符串转换为字符数组
            int leaven = 0;//层次
            // Reads one character at a time and, after each, looks for a recorded entry inside the
            // gathered text. Because the check runs after every character, an entry is found as
            // soon as its last character is read, so the split below leaves the text before it in
            // TempStr[0]. Example with entry [X] and content ab[X]cd: at the fifth character the
            // buffer ab[X] matches, so a Run ab and the picture or label are added and the buffer
            // is cleared. After the seventh character, Run cd closes the line.
            foreach (char ch in content)
            {
                string_list = string_list + ch;
                leaven++;
                // The first entry in list order that matches wins, and the break below stops the
                // search for this character.
                foreach (var item in ImgAndCodeList)
                {
                    // An empty entry, left by a tag with no text, is in every string and is skipped.
                    if (item.Length > 0 && string_list.Contains(item))
                    {
                        index = true;
                        // Regex.Split treats the entry as a pattern, so the whole entry is
                        // escaped, as in "[飞吻(右)]" or a web address holding "?".
                        string item2 = Regex.Escape(item);
                        TempStr = Regex.Split(string_list, item2);
                        System.Windows.Documents.Run spa = new System.Windows.Documents.Run();
                        spa.Text = TempStr[0];
                        TextContent.Inlines.Add(spa);
                        // A known emoji name gives a relative picture path, drawn as a 20 by 20
                        // GifImage from the program folder; anything else becomes an underlined
                        // blue label.
                        string img = LiveShowCacheData.IsValidExpression(item);
                        if (img != "")
                        {
                            InlineUIContainer uiContainer = new InlineUIContainer(new GifImage(AppDomain.CurrentDomain.BaseDirectory + img) { Width = 20, Height = 20 });
                            TextContent.Inlines.Add(uiContainer);
                        }
                        else
                        {
                            var code_label = new TextBlock() { TextWrapping = TextWrapping.WrapWithOverflow, Text = item, Foreground = blue_brush, TextDecorations = TextDecorations.Underline };
                            TextContent.Inlines.Add(code_label);
                            #region 查看打开
                            code_label.MouseEnter += (sender, e) =>
                            {
                                (sender as TextBlock).Cursor = System.Windows.Input.Cursors.Hand;
                            };
                            code_label.MouseLeftButtonDown += (sender, e) =>
                            {
                                // A dot marks the entry as a web address. Otherwise the label text
                                // is sent as a code-list request, and SaveMarket compares the
                                // reply with that text.
                                if (item.Contains("."))//网址
                                {
                                    Weldalio.Sdk.ExplorerHelper.OpenHttp(item);
                                }
                                else//查看,代码合并库
                                {
                                    CodeListRequestArgs code_list_req = new CodeListRequestArgs(code_label.Text, "") { user_data = code_label };
                                    DataService.Current.Provider.SendRequest(code_list_req).DoneUI(
                                        (req, data) =>
                                        {
                                            GC_Timer_Instance.GetInstance().AddNewRequest(req);
                                            // The clicked label is read back from the request's
                                            // user_data; if that is not a TextBlock, the reply is
                                            // dropped.
                                            TextBlock txt_code = (req.request_args as CodeListRequestArgs).user_data as TextBlock;
                                            if (null != txt_code)
                                            {
                                                LiveShowCacheData.SaveMarket(txt_code, data as Weldalio.Sdk.Quotes.CodeListReplyData);
                                            }
                                        }
                                    );
                                }
                            };
                            #endregion
                        }
                        // Cleared so the next search starts after the matched entry and cannot
                        // find it again.
                        string_list = "";
                        break;
                    }
                }
                // On the last character, and only if something matched, the text after the final
                // entry becomes a closing Run; that Run is empty when the content ends with an
                // entry.
                if (leaven == content.Length && index == true)
                {
                    var last = new Run();
                    last.Text = string_list;
                    TextContent.Inlines.Add(last);
                }
            }
            //兼容没有匹配字符串的情况
            if (index == false)
            {
                // With no entry found, Inlines were never touched, so the whole content is shown
                // as plain text; empty content also ends here with empty text.
                TextContent.Text = content;
            }
        }

        /// <summary>
        /// Changes each known emoji name in plain text into an &lt;img&gt; tag that MatchRegexImg
        /// can later turn back into the bracketed name. The two dictionaries share some keys, such
        /// as "[委屈]"; a name found in the normal set is wrapped by the normal loop only.
        /// </summary>
        public static string AddXmlExpression(string text)
        {
            // Replace changes every occurrence, so a name used twice becomes two tags. The normal
            // tag puts a space before the name and the panda tag puts one after; either way the
            // tag contains src and one [...] pair, which is all MatchRegexImg needs.
            foreach (var item in ExpressionManger.NormalExpressionDic)
            {
                if (text.Contains(item.Key))
                {
                    var elementXml = "<img title=src " + item.Key + "/>";
                    text = text.Replace(item.Key, elementXml);
                }
            }
            foreach (var item in ExpressionManger.PandaExpressionDic)
            {
                if (text.Contains(item.Key) && !ExpressionManger.NormalExpressionDic.ContainsKey(item.Key))
                {
                    var elementXml = "<img title=src" + item.Key + " />";
                    text = text.Replace(item.Key, elementXml);
                }
            }
            return text;
        }

        /// <summary>
        /// 转入股票代码
        /// </summary>
        /// <param name="lab"></param>
        /// <param name="reply"></param>
        static void SaveMarket(TextBlock lab, Weldalio.Sdk.Quotes.CodeListReplyData reply)
        {
            // Only the first result is checked, first as a code and then as a name; when neither
            // equals the label text, nothing happens.
            if (reply.data.Count == 0)
            {
                return;
            }

            Weldalio.Core.CodeListItem item;
            item = reply.data[0];
            if (item.code == lab.Text)
            {
                string str = item.market_str;
                Weldalio.Sdk.KeyboardElfResultCastArgs args1 = new Weldalio.Sdk.KeyboardElfResultCastArgs();
                Security stk;
                // Here the label text is the code, while in the name branch below the code comes
                // from the result. Both branches then pass goto_page to
                // BratenorData.add_cur_to_module_op, open the quotation page and cast the security
                // through keyboard_elf_result_cast.
                stk = new Security((Market)str, (Code)lab.Text);
                args1.new_security = stk;
                BratenorData.add_cur_to_module_op("goto_page", (BratenorInputDevice)0, (BratenorUserInput)0);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
            }
            else if (item.name == lab.Text)
            {
                string str = item.market_str;
                Weldalio.Sdk.KeyboardElfResultCastArgs args1 = new Weldalio.Sdk.KeyboardElfResultCastArgs();
                Security stk;
                stk = new Security((Market)str, (Code)item.code);
                args1.new_security = stk;
                BratenorData.add_cur_to_module_op("goto_page", (BratenorInputDevice)0, (BratenorUserInput)0);
                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Returns a path relative to the program folder, or an empty string when the name is in
        /// neither dictionary. The normal set is checked first, so a name in both gives the normal
        /// picture. For example, the first normal key yields res/expression/normal/f0.png, while a
        /// panda name yields a .gif under res/expression/panda/.
        /// </summary>
        static String IsValidExpression(string item)
        {
            if (ExpressionManger.NormalExpressionDic.ContainsKey(item))
            {
                return ExpressionManger.NormalPath + ExpressionManger.NormalExpressionDic[item] + ".png";
            }
            else if (ExpressionManger.PandaExpressionDic.ContainsKey(item))
            {
                return ExpressionManger.PandaPath + ExpressionManger.PandaExpressionDic[item] + ".gif";
            }
            return "";
        }

        /// <summary>
        /// 获取资源图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Image GetResImage(string path)
        {
            // The path is appended to the program folder to form an absolute file Uri. Nothing is
            // caught, so any error while building the Uri or loading the picture reaches the
            // caller.
            BitmapImage img = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            return new Image() { Source = img };
        }

        /// <summary>
        /// 匹配字符串 返回`小`字符的下载地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetSamllUrl(string url)
        {
            Regex getimfromget = new Regex("\\shttp://.*?small.*");
            MatchCollection my = getimfromget.Matches(url);
            foreach (var im in my)
            {
                if (im.ToString().Contains("small") && my.Count == 1)
                {
                    return im.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 转换时间格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static DateTime ExchangeTime(string time)
        {
            // Numeric text is passed to converter.to_datetime; non-numeric or empty text gives
            // DateTime.MinValue, which callers can test for.
            long ret = 0;
            if (long.TryParse(time, out ret))
            {
                return converter.to_datetime(ret);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// 引到注册主页界面
        /// </summary>
        public static void now_login()
        {
            // The client's qsid fills the first placeholder of the register address.
            string my_qsid = Weldalio.Sdk.Internals.Qsid.Current;
            string reg_url = "http://pass.community.example/register?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=";
            // A new Version() is 0.0, so the version parameter in the address is always 0.0.
            var hxVer = new Version();
            string reg_url_qsid = string.Format(reg_url,
                                        my_qsid,
                                        hxVer.ToString());
            Helpers.open_web_window(reg_url_qsid, "新用户注册", 635, 470);
        }
        #endregion

    }

    /// <summary>
    /// Maps each bracketed emoji name to a file base name; IsValidExpression adds the folder and
    /// the extension, .png for the normal set and .gif for the panda set.
    /// </summary>
    static class ExpressionManger
    {
        public static readonly string NormalPath = "res/expression/normal/";
        public static readonly string PandaPath = "res/expression/panda/";
        /// <summary>
        /// Keys match only exactly, brackets included, and the value is the file name without
        /// extension, so each listed name needs a matching picture under NormalPath.
        /// </summary>
        public static Dictionary<string, string> NormalExpressionDic = new Dictionary<string, string>()
        {
            {"[呲牙]","f0"},
            {"[发呆]","f1"},
            {"[抠鼻]","f2"},
            {"[困了]","f3"},
            {"[撇嘴]","f4"},
            {"[冷汗]","f5"},
            {"[亲亲]","f6"},
            {"[浪笑]","f7"},
            {"[闭嘴]","f8"},
            {"[委屈]","f9"},
            {"[点头]","f10"},
            {"[花痴]","f11"},
            {"[再见]","f12"},
            {"[发怒]","f13"},
            {"[大骂]","f14"},
            {"[晕]","f15"},
            {"[鄙视]","f16"},
            {"[糗大了]","f17"},
            {"[鼓掌]","f18"},
            {"[抓狂]","f19"},
            {"[叹一口气]","f20"},
            {"[奋斗]","f21"},
            {"[猪头]","f22"},
            {"[上香]","f23"},
            {"[鲜花]","f24"},
            {"[蜡烛]","f25"}
        };
        /// <summary>
        /// The picture comes only from the value, not from the key's place in the list; for
        /// example, the key mapped to f37 loads res/expression/panda/f37.gif.
        /// </summary>
        public static Dictionary<string, string> PandaExpressionDic = new Dictionary<string, string>()
        {
            {"[奔跑]","f0"},
            {"[吃惊]","f1"},
            {"[大汗]","f2"},
            {"[大哭]","f3"},
            {"[大笑]","f4"},
            {"[顶]","f5"},
            {"[飞吻(右)]","f6"},
            {"[飞吻(左)]","f7"},
            {"[尴尬]","f8"},
            {"[害羞]","f9"},
            {"[嘿嘿]","f10"},
            {"[口水]","f11"},
            {"[雷]","f12"},
            {"[耍帅]","f13"},
            {"[吐]","f14"},
            {"[凄凉]","f15"},
            {"[微笑]","f16"},
            {"[委屈]","f17"},
            {"[喜欢]","f18"},
            {"[疑问]","f19"},
            {"[转]","f20"},
            {"[跌停]","f21"},
            {"[涨停]","f22"},
            {"[强]","f37"},
            {"[弱]","f38"},
            {"[下钱雨]","f25"},
            {"[傻笑]","f26"},
            {"[火炬]","f27"},
            {"[给力]","f28"},
            {"[恭喜发财]","f29"},
            {"[OK]","f30"},
            {"[握手]","f31"},
            {"[咖啡]","f32"},
            {"[心]","f33"},
            {"[礼物]","f34"},
            {"[飘过]","f35"},
            {"[心碎]","f36"},
            {"[让红包飞]","f23"},
            {"[大红灯笼]","f24"},
            {"[闪电]","f39"},
            {"[VIP]","f40"},
            {"[圣诞老人]","f41"},
            {"[太阳]","f42"},
            {"[威武]","f43"},
            {"[电话]","f44"},
            {"[多云]","f46"},
            {"[下雨]","f47"},
            {"[囧]","f48"},
            {"[骷髅]","f49"},
            {"[打酱油]","f50"},
            {"[刀]","f51"},
            {"[月亮]","f52"},
            {"[赞]","f53"},
            {"[神马]","f54"},
            {"[钟]","f55"},
            {"[砖石]","f56"},
            {"[粽子]","f57"}
        };
    }
}
