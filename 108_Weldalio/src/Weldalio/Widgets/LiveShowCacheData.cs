/*
 * Holds endpoint strings, shared lists and brushes for a circle and live-post view, and turns post
 * markup into WPF text. Post content first goes through the Match methods, which strip anchor, img
 * and span tags down to their inner tokens and add each token to the static ImgAndCodeList.
 * ReplaceExpression then renders content into a TextBlock: a token that names an emoticon becomes
 * an inline image, and any other token becomes a clickable label that opens a link or looks up a
 * security. AddXmlExpression wraps emoticon keys in img tags that MatchRegexImg can read back, and
 * ExpressionManger maps each emoticon key to its image file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using System.IO;
using System.Windows;
using Weldalio.Sdk.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Operations;
using Weldalio.Sdk.ModuleModel;
using System.Text.Json;
using PageNames = Weldalio.Context.Misc.PageNames;



namespace Weldalio.Widgets
{
    /// <summary>
    /// Every field is a public static, so one process-wide copy is shared by all callers and
    /// threads.
    /// </summary>
    public static class LiveShowCacheData
    {
        /// <summary>
        /// Several of these strings end with "=" or "/", and callers append the query value to
        /// them, such as a cookie, fid, key, user id or search text.
        /// </summary>
        public static readonly  string my_guanzhu_url = "http://t.community.example/api.php?method=newcircle.getJoinCircle&page=1&cookie=";
        public static readonly  string anchor_msg_url = "http://t.community.example/api.php?method=newcircle.getGroupBaseInfo&fid=";
        public static readonly  string hot_url = "http://t.community.example/api.php?method=newcircle.getRecommendCircle";
        public static readonly  string view_point_url = "http://t.community.example/api.php?method=Live.getLiveList&fid=";
        public static readonly  string hot_level_url = "http://bbsclick.community.example/clicks.php?action=get&app=sns&key=";
        public static readonly  string friend_interact_url = "http://t.community.example/api.php?method=newcircle.getLiveList&fid=";
        public static readonly  string commint_url = "http://t.community.example/api.php?method=newcircle.addLive&fid=";
        public static readonly  string join_circle_url = "http://t.community.example/api.php?method=newcircle.joinCircle&fid=";
        public static readonly  string exit_circle_url = "http://t.community.example/api.php?method=newcircle.exitCircle&fid=";
        public static readonly  string expression_url = "http://s.staticfiles.example/sns/require-modules/editor/FaceData.js";
        public static readonly  string picture_url = "http://t.community.example/fileupload/index/upload/?apiName=sns&apiCode=0&uploadType=2&waterMark=1&thumbCk=on";
        public static readonly  string get_nickname_url = "http://t.community.example/api.php?method=user.getNickName&userid=";
        public static readonly  string gei_user_allinfo_url = "http://t.community.example/api.php?method=newcircle.getGroupUsers&fid=";
        public static readonly  string get_user_detail_url = "http://t.community.example/api.php?method=newcircle.getCircleDetail&fid=";
        public static readonly  string get_i_wencai_data_url =  "http://zx.community.example/i/index/index/app/17/query/";
        public static readonly  string get_ad_top_circle_url = "http://sp.community.example/ads/api/get/adinfo/156";
        public static readonly  string i_wencai_url = "http://www.stocksearch.example/msgconsule/search?qs=pc_~client~stock~stock~all~xbkhdxxjk&source=client&w=";
        /// <summary>
        /// These lists are shared mutable state, and none of the methods below reads or writes
        /// them.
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
        /// readonly fixes only the list reference, so items can still be added to or removed from
        /// the list.
        /// </summary>
        public static readonly List<Emoji> normal_emojis = new List<Emoji>();

        public static readonly List<Emoji> panda_emojis = new List<Emoji>();

        /// <summary>
        /// The brushes are frozen, so they can't be modified and can be shared by many elements.
        /// The fields themselves are not readonly, so their references can be replaced.
        /// </summary>
        public static SolidColorBrush yellow_brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(240, 248, 136));
        public static SolidColorBrush blue_brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 150, 255));
        public static SolidColorBrush blue_brush2 = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(34, 84, 140));
        public static SolidColorBrush iwencai_middle = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(0, 102, 255));
        public static SolidColorBrush iwencai_kankong = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Color.FromRgb(153, 204, 102));
        /// <summary>
        /// Collects every token that the Match methods extract, and ReplaceExpression reads it. It
        /// can hold empty strings and duplicates, and it keeps growing across posts. A token found
        /// in one post is therefore also rendered as a label or emoticon in any later content that
        /// contains it.
        /// </summary>
        public static List<string> ImgAndCodeList = new List<string>();

        public static string SecurityName = string.Empty;
        public static string[]  ad_top_circle_fid = null;



       

        /// <summary>
        /// Meant to be called once per property while a caller walks a JSON object, setting at most
        /// one Anchor field per call. Names are compared exactly and case-sensitively, and unknown
        /// names are ignored. Each value goes through CovertJsonToString before it is stored.
        /// </summary>
        public static void analysis_anchor_json(Anchor chor, System.Text.Json.JsonProperty item, List<Anchor> ListAnchor)
        {
            if (item.Name.Equals("memberNum"))
            {
                chor.CircleMemberNum = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("name"))
            {
                chor.CircleName = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("img"))
            {
                chor.AvatarUrl = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("creator"))
            {
                chor.AnChorUserID = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("key"))
            {
                chor.GetPopularityKey = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("nickname"))
            {
                chor.Nickname = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("avatar"))
            {
                chor.AnchorAvatarUrl = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("brokerageName"))
            {
                chor.CertificatedTitle = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("marks"))
            {
                chor.KeyTags = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("intro"))
            {
                chor.Introduction = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("joinAccess"))
            {
                chor.JoinAccess = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("browseAccess"))
            {
                chor.BrowserAcess = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("isMember"))
            {
                // Lower-cased so that "True" and "true" both become "true" for later string
                // comparisons.
                chor.IsMember = item.CovertJsonToString().ToLower();
                return;
            }
            if (item.Name.Equals("isApplyed"))
            {
                chor.IsApplyed = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("isMutiLive"))
            {
                chor.IsMutiLive = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("teamCount"))
            {
                chor.TeamCount = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("team"))
            {
                chor.TeamAvatarUrlList = item.CovertJsonToString();
                return;
            }
            if (item.Name.Equals("topic"))
            {
                chor.CircleTopic = item.CovertJsonToString();
                return;
            }

        }

        /// <summary>
        /// Works like analysis_anchor_json but fills an AnchorMessage. "AvatarUrl" is matched in
        /// PascalCase while the other keys are camelCase or lower-case, so the payload must use
        /// exactly that spelling.
        /// </summary>
        public static void analysis_anchor_msg(System.Text.Json.JsonProperty item, AnchorMessage anchormsg)
        {
            if (item.Name.Equals("userId"))
            {
                anchormsg.userId = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("AvatarUrl"))
            {
                anchormsg.AvatarUrl = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("position"))
            {
                anchormsg.position = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("certNo"))
            {
                anchormsg.certNo = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("isAce"))
            {
                anchormsg.isAce = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("departname"))
            {
                anchormsg.departname = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("brokeragename"))
            {
                anchormsg.brokeragename = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("location"))
            {
                anchormsg.location = item.CovertJsonToString();
                return;
            }

            if (item.Name.Equals("desc"))
            {
                anchormsg.desc = item.CovertJsonToString();
            }

        }




        /// <summary>
        /// Returns null, not a broken Image, when building the source throws. For example, a
        /// relative or malformed url makes the absolute Uri constructor throw, and a null url fails
        /// the same way.
        /// </summary>
        public static Image get_Fill_image(string url)
        {

            var image = new Image();
            try
            {
                image.Source = CommonHelpers.GetBitmapImageWithDelay(new Uri(url, UriKind.Absolute), BitmapCacheOption.OnLoad, BitmapCreateOptions.None);
                image.Stretch = Stretch.Fill;
            }
            catch (Exception)
            {
                image.Stretch = Stretch.Uniform;
                return null;
            }
            return image;
        }




        /// <summary>
        /// Downloads synchronously on the calling thread, decodes with System.Drawing and converts
        /// the result into a WPF ImageSource. Any network or decoding exception makes it return
        /// null.
        /// </summary>
        public static Image get_image(string url)
        {
            var image = new Image();
            try
            {
                using (WebResponse imgres = WebRequest.Create(url).GetResponse())//从网络地址加载图像  
                using (Stream rs = imgres.GetResponseStream())
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(rs))  //在内存里把流转化成Bitmap对像：  
                using (System.Drawing.Bitmap objBitmap = new System.Drawing.Bitmap(img))
                {
                    // GetHbitmap creates a GDI bitmap that the caller owns. It is deleted right
                    // after the WPF source is built; without DeleteObject, each call would leak
                    // one GDI handle.
                    IntPtr hBitmap = objBitmap.GetHbitmap();
                    ImageSource imageSource = (ImageSource)System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());   //将Image转化为WPF图片
                    Weldalio.UI.Theming.WinApi.DeleteObject(hBitmap);
                    image.Source = imageSource;
                    image.Stretch = Stretch.Uniform;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return image;
        }


        /// <summary>
        /// Finds each &lt;a ...&gt;...&lt;/a&gt; span, where (.|\n) lets a span cross line breaks.
        /// Only anchors that contain data-code= are touched, and each is replaced by its inner
        /// text. For example, &lt;a data-code="x"&gt;ABC&lt;/a&gt; yields one "&gt;ABC&lt;" match,
        /// so the result is "ABC". Nested tags such as &lt;a
        /// data-code="x"&gt;&lt;b&gt;ABC&lt;/b&gt;&lt;/a&gt; give several matches, so the anchor is
        /// replaced by an empty string.
        /// </summary>
        public static string MatchRegexCode(string content)
        {
            Regex regex = new Regex(@"<a(.|\n)*?/a>");
            foreach (var item in regex.Matches(content))
            {
                string code = string.Empty;
                if (item.ToString().Contains("data-code="))
                {
                    Regex rex = new Regex(@">.*?<");
                    var ss = rex.Matches(item.ToString());
                    if (ss.Count == 1)
                    {
                        code = ss[0].ToString().Replace(">", "");
                        code = code.Replace("<", "");
                    }
                    // Matches come from the original content, and Replace changes every identical
                    // occurrence at once. A repeated anchor is removed on its first pass, yet its
                    // token is added to the list again.
                    content = content.Replace(item.ToString(), code);
                    ImgAndCodeList.Add(code);
                }
            }
            return content;
        }

        /// <summary>
        /// Reverses AddXmlExpression. An img tag containing "src" is replaced by its single
        /// bracketed key. For example, &lt;img title=src [呲牙]/&gt; becomes "[呲牙]". A tag with no
        /// brackets, or with more than one pair, is removed and adds an empty token.
        /// </summary>
        public static string MatchRegexImg(string content)
        {
            Regex regex = new Regex(@"<img(.|\n)*?/>");
            foreach (var item in regex.Matches(content))
            {
                string code = string.Empty;
                if (item.ToString().Contains("src"))//含表情
                {
                    Regex rex = new Regex(@"\[.*?\]");
                    var ss = rex.Matches(item.ToString());
                    if (ss.Count == 1)
                    {
                        code = ss[0].ToString();
                    }
                    content = content.Replace(item.ToString(), code);
                    ImgAndCodeList.Add(code);
                }
            }
            return content;
        }

        /// <summary>
        /// A span containing "topic", whether in an attribute or in its text, is replaced by its
        /// single #...# run. For example, &lt;span class="topic"&gt;#abc#&lt;/span&gt; becomes
        /// "#abc#". Any other span is left as it is.
        /// </summary>
        public static string MatchRegexTopic(string content)
        {
            Regex regex = new Regex(@"<span(.|\n)*?</span>");
            foreach (var item in regex.Matches(content))
            {
                string code = string.Empty;
                if (item.ToString().Contains("topic"))
                {
                    Regex rex = new Regex(@"#.*?#");
                    var ss = rex.Matches(item.ToString());
                    if (ss.Count == 1)
                    {
                        code = ss[0].ToString();
                    }
                    content = content.Replace(item.ToString(), code);
                    ImgAndCodeList.Add(code);
                }
            }
            return content;
        }

        /// <summary>
        /// Here "." matches any single character between "a" and "href", and no newline is allowed,
        /// so the anchor must sit on one line. There is no data-code check. Between this method and
        /// MatchRegexCode, whichever runs first claims an anchor that fits both patterns. The inner
        /// text, such as "x.example/p", contains a dot, so ReplaceExpression later opens it as a
        /// link.
        /// </summary>
        public static string MatchHttpUrl(string content)
        {
            Regex regex = new Regex(@"<a.href=.*?/a>");
            foreach (var item in regex.Matches(content))
            {
                string code = string.Empty;

                Regex rex = new Regex(@">.*?<");
                var ss = rex.Matches(item.ToString());
                if (ss.Count == 1)
                {
                    code = ss[0].ToString().Replace(">", "");
                    code = code.Replace("<", "");
                }
                content = content.Replace(item.ToString(), code);
                ImgAndCodeList.Add(code);

            }
            return content;
        }

        //对匹配到的连接和股票名称进行替换

        public static void ReplaceExpression(TextBlock TextContent, string content)
        {
            // Records whether any token was emitted. It decides at the end between plain Text and
            // inline output.
            bool flag = false;

            string a = "";
            string[] b;
            // Counts the characters consumed, so that the final character can be found and the
            // rest of the buffer flushed.
            int location = 0;
            foreach (char c in content)
            {
                a += c.ToString();
                location++;
                foreach (var item in ImgAndCodeList)
                {
                    // An empty token, left by a tag with no usable text, matches nothing.
                    if (item.Length > 0 && a.Contains(item))
                    {
                        flag = true;

                        // The token ends the buffer, so b[0] is the text just before it. The whole
                        // token is escaped, e.g. "[飞吻(右)]", so Regex.Split treats it literally.
                        b = System.Text.RegularExpressions.Regex.Split(a, System.Text.RegularExpressions.Regex.Escape(item));

                        Run r_c = new Run();
                        r_c.Text = b[0];
                        TextContent.Inlines.Add(r_c);
                        

                        // A non-empty path means the token is an emoticon key. For example, "[呲牙]"
                        // gives "res/expression/normal/f0.png". An empty result turns the token
                        // into a clickable label.
                        string s = IsValidExpression(item);
                        if (s != "")
                        {
                            // The path is relative and is resolved against the application base
                            // directory; every emoticon is drawn at 20×20.
                            var ss = new GifImage(System.AppDomain.CurrentDomain.BaseDirectory + s) { Width = 20, Height = 20 };

                            InlineUIContainer container = new InlineUIContainer(ss);
                            TextContent.Inlines.Add(container);
                        }
                        else
                        {


                            var code_label = new TextBlock()
                            {
                                TextWrapping = TextWrapping.WrapWithOverflow,
                                Text = item,//股票的代码名字
                                Foreground = blue_brush,
                                TextDecorations = TextDecorations.Underline,
                            };

                            TextContent.Inlines.Add(code_label);
                            code_label.MouseEnter += async (sender, e) =>
                            {
                                code_label.Cursor = System.Windows.Input.Cursors.Hand;
                            };
                            code_label.MouseLeftButtonDown += async (sender, e) =>
                            {
                                // A dot marks the token as a link, such as the text taken by
                                // MatchHttpUrl. Other tokens, such as a code or a name, are sent
                                // to the security lookup.
                                if (item.Contains("."))
                                {

                                    ExplorerHelper.OpenHttp(item);
                                }
                                else
                                {
                                    // The label's own text is the query. SaveMarket acts only if
                                    // the first result's code or name equals that text exactly.
                                    var reply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(code_label.Text));
                                    LiveShowCacheData.SaveMarket(code_label, reply);
                                }
                            };
                        }

                        // Clears the buffer so that text already emitted is not matched or written
                        // again.
                        a = "";
                        break;
                    }
                }
                // Flushes the text after the last token. If the final character completes a token,
                // the buffer is empty at this point and an empty Run is added.
                if (location == content.Length && flag == true)
                {
                    Run r_c = new Run();
                    r_c.Text = a;
                    TextContent.Inlines.Add(r_c);
                }
            }
            if (flag == false)//如果这一行根本都没有匹配到证券
            {
                // Runs only when no token matched. In that case no inlines were added, and the
                // whole content is shown as plain text.
                TextContent.Text = content;
            }
        }

        //把匹配到的表情替换成 <img title=src 表情 /> 标签
        public static string AddXmlExpression(string text)
        {
            foreach (var item in ExpressionManger.NormalExpressionDic)
            {
                if (text.Contains(item.Key))
                {
                    string a = ("<img title=src " + item.Key + "/>");
                    text = text.Replace(item.Key, a);
                }
            }
            foreach (var item in ExpressionManger.PandaExpressionDic)
            {
                if (text.Contains(item.Key) && !ExpressionManger.NormalExpressionDic.ContainsKey(item.Key))
                {
                    string a = ("<img title=src" + item.Key + " />");
                    text = text.Replace(item.Key, a);
                }
            }
            return text;
        }



        /// <summary>
        /// Uses only the first result and returns when there are none. When the label text equals
        /// the result's code, that text is used as the security code. When it equals the name, the
        /// result's code is used, so "浦发银行" would navigate by its code. If neither matches, nothing
        /// happens. The switch to the quotation page happens before the security command runs.
        /// </summary>
        private static void SaveMarket(TextBlock lab, CodeListReplyData reply)
        {
            if (reply.data.Count == 0)
            {
                return;
            }
            CodeListItem stock = reply.data[0];
            if (stock.code == lab.Text)//说明是code文本
            {
                string market_id = stock.market_str.ToString();

                var replyargs = new KeyboardElfResultCastArgs()
                {
                    new_security = new Core.Security(market_id, lab.Text)
                };
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.button, BratenorUserInput.single);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast
                    .command.Execute(replyargs, Application.Current.MainWindow);
            }
            else if (stock.name == lab.Text)//说明是name文本
            {

                string market_id = stock.market_str.ToString();

                var replyargs = new KeyboardElfResultCastArgs()
                {
                    new_security = new Core.Security(market_id, stock.code)
                };
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.button, BratenorUserInput.single);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast
                    .command.Execute(replyargs, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// The normal set is checked first. A key found in both sets, such as "[委屈]", therefore
        /// resolves to "res/expression/normal/f9.png" rather than to the panda gif, which matches
        /// the choice AddXmlExpression makes.
        /// </summary>
        private static string IsValidExpression(string item)
        {
            if (ExpressionManger.NormalExpressionDic.ContainsKey(item))
            {
                return ExpressionManger.NormalPath + ExpressionManger.NormalExpressionDic[item] + ".png";
            }
            if (ExpressionManger.PandaExpressionDic.ContainsKey(item))
            {
                return (ExpressionManger.PandaPath + ExpressionManger.PandaExpressionDic[item] + ".gif");
            }
            return "";
        }

        /// <summary>
        /// path is appended to the application base directory, so it must be relative, like
        /// NormalPath.
        /// </summary>
        public static Image GetResImage(string path)
        {
            var btimage = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            return new Image { Source = btimage };
        }

        public static string GetSamllUrl(string url)
        {
            Regex rex = new Regex(@"\shttp://.*?small.*");
            var ss = rex.Matches(url);
            foreach (var item in ss)
            {
                if (item.ToString().Contains("small") && ss.Count == 1)
                {
                    return item.ToString();
                }
            }
            return "";
        }

        //时间转换
        public static DateTime ExchangeTime(string time)
        {
            // Text that is not an integer, such as "abc", an empty string or null, makes TryParse
            // fail and yields DateTime.MinValue.
            long number = 0;
            if (long.TryParse(time, out number))
            {
                return Sdk.Misc.converter.to_datetime(number);
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Succeeds only when the root has an errorCode whose text is "0", which holds for both the
        /// number 0 and the string "0"; a value such as 0.0 fails. Null or empty input, invalid
        /// JSON, a missing errorCode (which throws and is caught) and a non-zero code all return
        /// default(JsonElement). Its ValueKind is Undefined, so callers should check ValueKind.
        /// </summary>
        public static JsonElement IsHttpRequestSucessfull(string reply_string)//判断返回的请求结果是否成功
        {

            try
            {
                if (reply_string != null && reply_string.Length > 0)
                {
                    using (var jsdoc = JsonDocument.Parse(reply_string))
                    {
                        var root = jsdoc.RootElement;
                        var ErrorCode = root.GetProperty("errorCode");
                        if (ErrorCode.ToString() == "0")
                        {
                            // Clone is required because the document is disposed when the using
                            // block ends. Without it, the returned element would refer to freed
                            // memory.
                            return root.Clone();
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            return default(JsonElement);
        }

        public static void now_login()
        {
            var qsid = Qsid.Current;
            var urlTemplate = @"http://upass.community.example/register?act=enter_client&guid=&qsid={0}&autoreg=0&version={1}&product=S01&ruserid=&source=";
            // A parameterless Version is 0.0, so the version parameter in the url is always "0.0".
            var version = new System.Version();
            string url = string.Format(urlTemplate, qsid, version.ToString());
            Helpers.open_web_window(url, "新用户注册", 635, 470);

        }
    }

    /// <summary>
    /// Maps emoticon keys to image base names. The file path is the matching Path field plus the
    /// name plus ".png" for normal or ".gif" for panda, so the order of the values doesn't matter.
    /// </summary>
    static class ExpressionManger
    {

        /// <summary>
        /// Keys must be unique within each dictionary, or the initializer throws. "[委屈]" appears in
        /// both dictionaries, and the normal entry takes precedence wherever both are checked.
        /// </summary>
        public static Dictionary<string, string> NormalExpressionDic = new Dictionary<string, string>() {
            {"[呲牙]","f0"},{"[发呆]","f1"},{"[抠鼻]","f2"},{"[困了]","f3"},{"[撇嘴]","f4"},
            {"[冷汗]","f5"},{"[亲亲]","f6"},{"[浪笑]","f7"},{"[闭嘴]","f8"},{"[委屈]","f9"},
            {"[点头]","f10"},{"[花痴]","f11"},{"[再见]","f12"},{"[发怒]","f13"},{"[大骂]","f14"},
            {"[晕]","f15"},{"[鄙视]","f16"},{"[糗大了]","f17"},{"[鼓掌]","f18"},{"[抓狂]","f19"},
            {"[叹一口气]","f20"},{"[奋斗]","f21"},{"[猪头]","f22"},{"[上香]","f23"},{"[鲜花]","f24"},
            {"[蜡烛]","f25"}
            };

        public static Dictionary<string, string> PandaExpressionDic = new Dictionary<string, string>() {
            {"[奔跑]","f0"},{"[吃惊]","f1"},{"[大汗]","f2"},{"[大哭]","f3"},{"[大笑]","f4"},{"[顶]","f5"},
            {"[飞吻(右)]","f6"},{"[飞吻(左)]","f7"},{"[尴尬]","f8"},{"[害羞]","f9"},{"[嘿嘿]","f10"},
            {"[口水]","f11"},{"[雷]","f12"},{"[耍帅]","f13"},{"[吐]","f14"},{"[凄凉]","f15"},{"[微笑]","f16"},
            {"[委屈]","f17"},{"[喜欢]","f18"},{"[疑问]","f19"},{"[转]","f20"},{"[跌停]","f21"},{"[涨停]","f22"},
            {"[强]","f37"},{"[弱]","f38"},{"[下钱雨]","f25"},{"[傻笑]","f26"},{"[火炬]","f27"},{"[给力]","f28"},
            {"[恭喜发财]","f29"},{"[OK]","f30"},{"[握手]","f31"},{"[咖啡]","f32"},{"[心]","f33"},{"[礼物]","f34"},
            {"[飘过]","f35"},{"[心碎]","f36"},{"[让红包飞]","f23"},{"[大红灯笼]","f24"},{"[闪电]","f39"},
            {"[VIP]","f40"},{"[圣诞老人]","f41"},{"[太阳]","f42"},{"[威武]","f43"},{"[电话]","f44"},{"[多云]","f46"},
            {"[下雨]","f47"},{"[囧]","f48"},{"[骷髅]","f49"},{"[打酱油]","f50"},{"[刀]","f51"},{"[月亮]","f52"},{"[赞]","f53"},
            {"[神马]","f54"},{"[钟]","f55"},{"[砖石]","f56"},{"[粽子]","f57"}
        };

        /// <summary>
        /// Relative to the application base directory. The trailing slash is needed because the
        /// file name is appended by plain concatenation.
        /// </summary>
        public readonly static string NormalPath = "res/expression/normal/";

        public readonly static string PandaPath = "res/expression/panda/";

    }
}
