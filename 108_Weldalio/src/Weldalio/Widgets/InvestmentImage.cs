/*
 * Builds a WPF panel with one row of toggle buttons for each label group described in ImageData,
 * and tracks the user's picks in RuleGroupData objects. Checking a button asks the group's
 * RuleHandler which keys conflict and unchecks them. PushLabelName then recomputes the group's
 * display name and key, updates a strip of chips for groups that have a pick, and raises
 * PushLabel. SetCurrentSelected restores saved picks and makes them each group's baseline. When
 * the control is hidden, changed groups are either written as JSON to a per-user cache file or
 * posted to a cloud endpoint, depending on a demo config switch, and their baselines are then
 * reset.
 */
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Weldalio.Widgets
{
    public partial class InvestmentImage : UserControl
    {

        /// <summary>
        /// One entry per group built in Init, in the order the groups were added; the label
        /// builders, StopDataFeed, SetCurrentSelected and the tracking call all read this list.
        /// </summary>
        private List<RuleGroupData> GroupData = new List<RuleGroupData>();

        /// <summary>
        /// Header shown only while the chip strip is empty; PushLabelName collapses it once a chip
        /// exists and shows it again when the last chip is removed.
        /// </summary>
        private TitleHead th = new TitleHead("InvestmentImage.TipPrivate") { Margin = new Thickness(0, 15, 0, 0) };
        /// <summary>
        /// Holds one Hevoborder chip per group that has a non-empty name, each tagged with its
        /// RuleGroupData so PushLabelName can find it by Id.
        /// </summary>
        private WrapPanel dp_selected = new WrapPanel() { Visibility = Visibility.Collapsed, Orientation = Orientation.Horizontal, Height = 65 };

        /// <summary>
        /// Raised by PushLabelName with the group's RuleGroupData and its new display name, which
        /// is empty when the group has no usable pick.
        /// </summary>
        public event PushHandler PushLabel;

        public InvestmentImage()
        {
            CurrentListKey = new Dictionary<string, string>();

            Init();
            // Becoming hidden runs StopDataFeed, which caches or uploads changed groups, so hiding
            // the control is what commits the user's edits.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(InvestmentImage_IsVisibleChanged);
        }

        private void InvestmentImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                StartDataFeed();
            }
            else
            {
                StopDataFeed();
            }
        }

        /// <summary>
        /// Builds upload records only for groups flagged IsModified since their last SetInit; value
        /// is CurrentKey (comma-joined keys for multi-select groups) and uploadTime is the local
        /// Unix timestamp at call time.
        /// </summary>
        public List<CloudLabel> GetModifiedLabel()
        {
            return GroupData.Where(it => it.IsModified).Select(it => new CloudLabel
            {
                id = it.Id,
                scene = "PCmac",
                uploader = NewProtocol.CurrentToken.UserId,
                uploadTime = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DateTime.Now).ToString(),
                value = it.CurrentKey
            }).ToList();
        }

        /// <summary>
        /// Same record shape as GetModifiedLabel but for every group, so the demo-mode cache file
        /// holds the full state rather than just the changes.
        /// </summary>
        public List<CloudLabel> GetAllLabels()
        {
            return GroupData.Select(it => new CloudLabel
            {
                id = it.Id,
                scene = "PCmac",
                uploader = NewProtocol.CurrentToken.UserId,
                uploadTime = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DateTime.Now).ToString(),
                value = it.CurrentKey
            }).ToList();
        }

        /// <summary>
        /// Builds the UI from the ImageData tables: a greeting, a tip, the header and chip strip,
        /// then one DockPanel per LabelMapping entry with a title row and its option buttons.
        /// </summary>
        private void Init()
        {
            var panelContent = new StackPanel() { Orientation = Orientation.Vertical };
            var controlContent = new ScrollViewerEx(panelContent);

            this.Padding = new Thickness(0);

            GroupData.Clear();

            var dockPanel = new StackPanel() { Orientation = Orientation.Vertical };
            // In demo mode the greeting with the user name is left out.
            if (!Helpers.GetSpecialConfig(Sdk.Functions.WEB_APP_DEMO_SWITCH, false))
            {
                dockPanel.Children.Add(new TextBlock() { Text = $"Hi，{NewProtocol.UserName}", Margin = new Thickness(4, 0, 0, 0) });
            }

            var tbTips = new TextBlock() { Margin = new Thickness(4, 0, 4, 4), TextTrimming = TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.Wrap };
            tbTips.set_ui_text("InvestmentImage.TipEditImage");

            dockPanel.Children.Add(tbTips);

            dockPanel.Children.Add(th);
            dockPanel.Children.Add(dp_selected);
            panelContent.Children.Add(dockPanel);

            // Every id in LabelMapping must also be in LabelTypeMapping, or Init throws and the
            // constructor fails with it.
            foreach (var it in ImageData.LabelMapping)
            {
                if (!ImageData.LabelTypeMapping.TryGetValue(it.Key, out LabelType labelType))
                {
                    throw new Exception("没有对应关系");
                }

                var panel = new DockPanel();

                var titlePanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(4, 0, 0, 4) };
                // A type with no title leaves title null, giving an empty heading and a null
                // GroupName.
                ImageData.TitleMapping.TryGetValue(labelType, out string title);

                var tbTitle = new TextBlock() { Text = title };
                titlePanel.AddChild(tbTitle, Dock.Left);

                var tb_selected = new TextBlock() { Margin = new Thickness(0, 0, 4, 0) };
                tb_selected.set_ui_text("InvestmentImage.TipChose");

                titlePanel.AddChild(tb_selected, Dock.Right);

                var panelButton = new WrapPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(4, 0, 0, 12) };
                var controlList = new List<ToggleButton>();

                // Groups with no entry in CanbeMultiRules get a rule built from all their option
                // keys; only types listed there get the multi-select suffix on the title.
                if (!ImageData.CanbeMultiRules.TryGetValue(labelType, out RuleHandler<string> setting))
                {
                    setting = new RuleHandler<string>(new List<IRule<string>>(){
                        new MetuxRule<string>(it.Value.Keys)
                    });
                }
                else
                {
                    tbTitle.Text += "（可多选）";
                }

                var groupData = new RuleGroupData()
                {
                    ControlList = controlList,
                    RuleHandler = setting,
                    Id = it.Key,
                    Text = tb_selected,
                    GroupName = title
                };

                // SupportMulti chooses the branch in GetLabelName and is true only for types that
                // have a name function in MultiKycMapping.
                groupData.SupportMulti = ImageData.MultiKycMapping.TryGetValue(labelType, out _);

                foreach (var item in it.Value)
                {
                    // Key is the option's Text, not its dictionary key; GetLabelName looks this
                    // key back up in the group's dictionary, so for single-select groups the two
                    // must match or no name is shown.
                    var groupItem = new RuleGroupItemData()
                    {
                        GroupData = groupData,
                        Key = item.Value.Text
                    };

                    var button = new WeldalioTagPrimaryButton() { MinWidth = 90, Content = item.Value.Text, Margin = new Thickness(0, 0, 4, 4) };
                    controlList.Add(button);
                    button.Checked += Tab_Checked;
                    button.Unchecked += Tab_Unchecked;
                    // The Tag is the only link from a button to its key and group; Tab_Checked,
                    // Tab_Unchecked, GetChecked and SetChecked all read it.
                    button.Tag = groupItem;
                    panelButton.Children.Add(button);
                }

                GroupData.Add(groupData);
                panel.Tag = groupData;

                panel.AddChild(titlePanel, Dock.Top);
                panel.AddChild(panelButton, Dock.Top);

                panelContent.Children.Add(panel);
            }

            Content = controlContent;
        }

        /// <summary>
        /// Only unchecks made with the mouse over the button, or with the button keyboard-focused,
        /// are pushed. When Tab_Checked clears a conflicting button in code, this skips it, and
        /// Tab_Checked pushes the group once after all its unchecks.
        /// </summary>
        private void Tab_Unchecked(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            var item = button.Tag as RuleGroupItemData;
            if (button.IsMouseOver || button.IsKeyboardFocused)
            {
                PushLabelName(item.GroupData);
            }
        }

        /// <summary>
        /// Unchecks, in code, every still-checked button whose key the group's RuleHandler lists as
        /// conflicting with the key just checked, then calls PushLabelName once, so it sees the
        /// final set of picks.
        /// </summary>
        private void Tab_Checked(object sender, RoutedEventArgs e)
        {
            var packetData = (sender as ToggleButton).Tag as RuleGroupItemData;
            var others = packetData.GroupData.RuleHandler.GetOther(packetData.Key);

            foreach (var it in packetData.GroupData.ControlList.Where(it =>
            {
                var data = it.Tag as RuleGroupItemData;
                return data != null && others.Contains(data.Key);
            }))
            {
                // IsChecked is nullable; unchecked and indeterminate buttons are left as they are.
                if (it.IsChecked is bool val)
                {
                    if (val)
                    {
                        it.IsChecked = false;
                    }
                }
            }
            PushLabelName(packetData.GroupData);
        }

        /// <summary>
        /// Returns the keys of checked buttons in ControlList order, which is the order the options
        /// were added in Init; an indeterminate button counts as unchecked.
        /// </summary>
        private List<string> GetChecked(RuleGroupData data)
        {
            return data.ControlList.Where(it => it.IsChecked.HasValue && it.IsChecked.Value).Select(it => (it.Tag as RuleGroupItemData).Key).ToList();
        }

        /// <summary>
        /// Returns the display name and, as a side effect, sets data.CurrentKey, which can flip
        /// IsModified; a group id missing from LabelTypeMapping returns empty and leaves CurrentKey
        /// untouched.
        /// </summary>
        private string GetLabelName(RuleGroupData data)
        {
            if (!ImageData.LabelTypeMapping.TryGetValue(data.Id, out LabelType type)) return string.Empty;

            var keys = GetChecked(data);

            string name = string.Empty;
            // Multi-select: with 买过基金 and 炒过股票 checked, CurrentKey becomes "买过基金,炒过股票" and the
            // name comes from the type's MultiKycMapping function.
            if (data.SupportMulti && ImageData.MultiKycMapping.TryGetValue(type, out Func<List<string>, string> func))
            {
                name = func(keys);
                data.CurrentKey = String.Join(",", keys);
            }
            else
            {
                // Single-select: only the first checked key counts; with no pick, or a key not in
                // the group's dictionary, CurrentKey is cleared to empty, which marks the group
                // modified if its baseline was not empty.
                if (keys.Any()
            && ImageData.LabelMapping.TryGetValue(data.Id, out Dictionary<string, KycLabel> mapping)
            && mapping.TryGetValue(keys[0], out KycLabel label))
                {
                    name = label.LabelName;
                    data.CurrentKey = keys[0];
                }
                else
                {
                    name = "";
                    data.CurrentKey = "";
                }
            }
            return name;
        }

        /// <summary>
        /// Refreshes one group's header text, adds, updates or removes its chip, switches between
        /// header and chip strip, stores the name in Value and raises PushLabel.
        /// </summary>
        private void PushLabelName(RuleGroupData data)
        {
            var content = GetLabelName(data);

            // An empty name shows the placeholder prompt in the group header instead.
            data.Text.Text = string.IsNullOrEmpty(content) ? "请选择" : content; 
            bool isUpdate = false;
            bool needRemove = false;
            if (string.IsNullOrEmpty(content))
            {
                needRemove = true;
            }
            // removeIndex counts every child passed before the match, because the loop breaks
            // before incrementing; with chips for groups A, B, C, pushing B with an empty name
            // stops at index 1.
            int removeIndex = 0;
            foreach (var child in dp_selected.Children)
            {
                if (child is Hevoborder border)
                {
                    var packData = border.Tag as RuleGroupData;
                    if (packData != null && packData.Id == data.Id)
                    {
                        if (needRemove)
                        {
                            break;
                        }
                        border.Text = content;
                        isUpdate = true;
                        break;
                    }
                }
                removeIndex++;
            }



            if (needRemove)
            {
                dp_selected.Children.RemoveAt(removeIndex);
            }
            else if (!isUpdate)
            {
                var button = MakeSelectedButton(data, content);
                button.Margin = new Thickness(4, 4, 0, 0);
                dp_selected.Children.Add(button);
            }


            if (dp_selected.Children.Count > 0)
            {
                dp_selected.Visibility = Visibility.Visible;
                th.Visibility = Visibility.Collapsed;
            }
            else
            {
                dp_selected.Visibility = Visibility.Collapsed;
                th.Visibility = Visibility.Visible;
            }

            // Value keeps the display name, while CurrentKey keeps the key or keys that get saved.
            data.Value = content;
            PushLabel?.Invoke(data, content);
        }



        /// <summary>
        /// Last map passed to SetCurrentSelected, from group id to comma-joined option keys; starts
        /// empty.
        /// </summary>
        private Dictionary<string, string> CurrentListKey;

        public void SetCurrentSelected(Dictionary<string, string> selected)
        {
            CurrentListKey = selected;
            if (CurrentListKey.Any())
            {
                // Queued at ApplicationIdle, so it runs only after the dispatcher has finished its
                // higher-priority work, not inside this call.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    foreach (var item in selected)
                    {
                        var packData = GroupData.FirstOrDefault(it => it.Id == item.Key);
                        if (packData != null)
                        {
                            // Order matters: SetChecked raises Checked events that run
                            // PushLabelName and set CurrentKey, marking the group modified;
                            // SetInit afterwards makes the restored value the baseline and clears
                            // the flag. Ids with no matching group are skipped.
                            SetChecked(packData, item.Value.Split(','));
                            packData.SetInit(item.Value);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// ToList forces the lazy Select so the assignments run; buttons are only checked, never
        /// unchecked, and a button already checked raises no new Checked event.
        /// </summary>
        private void SetChecked(RuleGroupData data, IEnumerable<string> selected)
        {
            data.ControlList.Where(it =>
            {
                var i = it.Tag as RuleGroupItemData;
                return i != null && selected.Contains(i.Key);
            }).Select(it => it.IsChecked = true).ToList();
        }

        private Hevoborder MakeSelectedButton(RuleGroupData data, string labelName)
        {
            var result = new Hevoborder(VerticalAlignment.Center) { Text = labelName, MinWidth = 90 };
            result.Tag = data;
            return result;
        }

        public void StartDataFeed()
        {
        }

        /// <summary>
        /// A static initializer runs once per process, so the path uses the user name current at
        /// that moment.
        /// </summary>
        public static string ImageLabelsLocalCacheFile { get; private set; } = @$"{AppDomain.CurrentDomain.BaseDirectory}users\{NewProtocol.UserName}\Image\ImageLabelsData.json";

        const string CloudBaseUri = @"http://cs.example";
        /// <summary>
        /// async void, so the visibility handler does not wait for it; either branch does work only
        /// when at least one group is modified, and ends with the tracking call and the baseline
        /// reset.
        /// </summary>
        public async void StopDataFeed()
        {
            // Demo mode keeps labels on disk instead of uploading them.
            if (Helpers.GetSpecialConfig(Sdk.Functions.WEB_APP_DEMO_SWITCH, false))
            {
                var anyModified = GroupData.Any(lb => lb.IsModified);

                if (anyModified)
                {
                    var localLabels = GetAllLabels();
                    await UpdateLocalLabelsCacheAsync(localLabels);
                    SendOperationStyleBRATENOR();
                    RecoverLabelStatus();
                }
            }
            else
            {
                var modifiedLabels = GetModifiedLabel();

                if (modifiedLabels != null && modifiedLabels.Any())
                {
                    // Keeps a record if its id is in CanNull, or if its value is non-empty: an
                    // empty value for C000042 is dropped, while an empty value for C000047 is
                    // still sent.
                    modifiedLabels = modifiedLabels.Where(it =>
                    {
                        var noNull = ImageData.CanNull.ContainsKey(it.id);
                        var certainlyHasValue = string.IsNullOrEmpty(it.value);

                        return ((!noNull && !certainlyHasValue) || noNull);
                    }).ToList();

                    // System.Text.Json uses the CloudLabel property names as written, so the JSON
                    // fields are id, value, uploadTime, uploader and scene.
                    var rawValue = JsonSerializer.Serialize(modifiedLabels);
                    await PostLabel(rawValue);
                    SendOperationStyleBRATENOR();
                    RecoverLabelStatus();
                }
            }
        }

        /// <summary>
        /// Sends at most one event, for the first modified group titled 操作风格; it must run before
        /// RecoverLabelStatus, which clears IsModified.
        /// </summary>
        private void SendOperationStyleBRATENOR()
        {
            // B061 精确找到修改了形象操作风格标签
            foreach (var it in GroupData)
            {
                if (it.IsModified && it.GroupName == "操作风格")
                {
                    WeldalioBratenor.Current.SendActionInPage(25075, BratenorInputDevice.Touch, BratenorUserInput.Noninput, BratenorBurying.Explicit, it.GroupName, it.CurrentKey, "编辑形象", "智能分组");
                    return;
                }
            }
        }

        /// <summary>
        /// Makes each modified group's CurrentKey its new baseline, so the next hide sends only
        /// edits made after this point.
        /// </summary>
        private void RecoverLabelStatus()
        {
            GroupData.Where(it => it.IsModified).ToList().ForEach(it => it.SetInit(it.CurrentKey));
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so the cache holds only the latest snapshot
        /// as one JSON line; failures such as a missing users folder are logged and go no further.
        /// </summary>
        private async Task UpdateLocalLabelsCacheAsync(List<CloudLabel> localLabels)
        {
            try
            {
                using var fs = new FileStream(ImageLabelsLocalCacheFile, FileMode.Create, FileAccess.Write);
                using var sw = new StreamWriter(fs);
                var rawValue = JsonSerializer.Serialize(localLabels);
                await sw.WriteLineAsync(rawValue);
            }
            catch (Exception e)
            {
                Logger.Error($"[UpdateLocalLabelsCacheAsync]本地用户画像标签 存储失败：{e.ToString()}");
            }
        }


        private async Task PostLabel(string rawValue)
        {
            // Any exception in this block, such as a network error or a response that is not JSON,
            // ends it with no message to the user.
            try
            {
                var c = Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(CloudBaseUri));
                // The JSON is sent as Base64 and then URI-escaped, because Base64's '+', '/' and
                // '=' have their own meaning in form encoding.
                var b64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(rawValue));

                using var post_content = new StringContent($"userid={NewProtocol.CurrentToken.UserId}&reqtype=upload&value={Uri.EscapeDataString(b64Encoded)}");
                post_content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                using var response = await c.PostAsyncWithLog($@"{CloudBaseUri}/label", post_content);
                using var document = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
                var root = document.RootElement;
                // Success only when the response has a retcode whose text is "0"; a missing
                // property or any other value shows the failure box.
                if (!root.TryGetProperty("retcode", out var retcode) || retcode.ToString() != "0")
                {
                    MessageBox.Show("自定义标签上传失败");
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Static tables that define each label group: id to type, type to title, id to option
    /// dictionary, plus the multi-select rules, name functions and ids that may be sent empty.
    /// </summary>
    public static class ImageData
    {
        /// <summary>
        /// Equals the id that LabelTypeMapping maps to OperateStyle.
        /// </summary>
        public const string OperateSytleId = "C000042";

        /// <summary>
        /// Each option table maps an option key to a KycLabel built from that same text and the
        /// display name shown when the option is picked.
        /// </summary>
        public static Dictionary<string, KycLabel> OperateStyleArray = new Dictionary<string, KycLabel>()
        {
            {"超短线",new KycLabel("超短线","超短达人")},
            {"短线",new KycLabel("短线","短线达人")},
            {"中线",new KycLabel("中线","趋势捕手")},
            {"长线",new KycLabel("长线","高瞻远瞩")},
            {"超长线",new KycLabel("超长线","远见卓识")},
        };

        public static Dictionary<string, KycLabel> OperateTargetArray = new Dictionary<string, KycLabel>()
        {
            {"0%-5%", new KycLabel("0%-5%","跑赢通胀")},
            {"5%-10%", new KycLabel("5%-10%","小赚怡情")},
            {"10%-15%", new KycLabel("10%-15%","资产开源")},
            {"15%-20%",new KycLabel("15%-20%","大幅收益")},
            {"20%以上", new KycLabel("20%以上","求财若渴")},
        };

        public static Dictionary<string, KycLabel> InvestableAssetsArray = new Dictionary<string, KycLabel>()
        {
            {"1万以下", new KycLabel("1万以下","聚沙成塔")},
            {"1-5万", new KycLabel("1-5万","有点小钱")},
            {"5-10万", new KycLabel("5-10万","小有资产")},
            {"10-30万", new KycLabel("10-30万","幸福小康")},
            {"30-100万", new KycLabel("30-100万","富甲一方")},
            {"100万以上", new KycLabel("100万以上","资本大亨")}
        };

        /// <summary>
        /// Several options share a display name, so the name alone does not identify the pick;
        /// CurrentKey stores the option key.
        /// </summary>
        public static Dictionary<string, KycLabel> InvestableCycleArray = new Dictionary<string, KycLabel>()
        {
            {"1年以下", new KycLabel("1年以下","重在参与")},
            {"1年", new KycLabel("1年","深思熟虑")},
            {"2年", new KycLabel("2年","深思熟虑")},
            {"3年", new KycLabel("3年","未雨绸缪")},
            {"4年", new KycLabel("4年","未雨绸缪")},
            {"5年", new KycLabel("5年","未雨绸缪")},
            {"5年以上", new KycLabel("5年以上","深谋远虑")}
        };

        public static Dictionary<string, KycLabel> LifeStageArray = new Dictionary<string, KycLabel>()
        {
            {"学生", new KycLabel("学生","青春洋溢")},
            {"个人奋斗", new KycLabel("个人奋斗","风华正茂")},
            {"二人世界", new KycLabel("二人世界","甜蜜有加")},
            {"家有儿女", new KycLabel("家有儿女","阖家欢乐")},
            {"退休在家", new KycLabel("退休在家","享受生活")},
            {"都不符合", new KycLabel("都不符合","高深莫测")}
        };

        /// <summary>
        /// Three options have empty display names; this group is multi-select, so its name comes
        /// from MultiKycMapping instead.
        /// </summary>
        public static Dictionary<string, KycLabel> FinacialExperienceArray = new Dictionary<string, KycLabel>()
        {
            {"买过基金", new KycLabel("买过基金","")},
            {"炒过股票", new KycLabel("炒过股票","")},
            {"其他投资", new KycLabel("其他投资","")},
            {"都没买过", new KycLabel("都没买过","理财新人")}
        };

        /// <summary>
        /// Only the keys are read: ids listed here are uploaded even with an empty value, and
        /// StopDataFeed drops empty values for all other ids.
        /// </summary>
        public static Dictionary<string, int> CanNull = new Dictionary<string, int>()
        {
            ["C000047"] = 1,
            ["C000043"] = 1
        };

        public static Dictionary<string, LabelType> LabelTypeMapping = new Dictionary<string, LabelType>
        {
            { "C000042", LabelType.OperateStyle }, //操作风格
            { "C000047" , LabelType.OperateTarget }, //操作目标
            { "C000041" , LabelType.InvestableAssets }, //可投资资产
            { "C000046" , LabelType.InvestableCycle }, //可投资周期
            { "C000044" , LabelType.LifeStage }, //人生阶段
            { "C000043" , LabelType.FinacialExperience }, //理财经历
        };

        /// <summary>
        /// Drives Init, which builds one group for each entry; every key here needs an entry in
        /// LabelTypeMapping.
        /// </summary>
        public static Dictionary<string, Dictionary<string, KycLabel>> LabelMapping = new Dictionary<string, Dictionary<string, KycLabel>>
        {
            { "C000042", OperateStyleArray }, //操作风格
            { "C000047" , OperateTargetArray }, //操作目标
            { "C000041" , InvestableAssetsArray }, //可投资资产
            { "C000046" , InvestableCycleArray }, //可投资周期
            { "C000044" , LifeStageArray }, //人生阶段
            { "C000043" , FinacialExperienceArray }, //理财经历
        };

        public static Dictionary<LabelType, string> TitleMapping = new Dictionary<LabelType, string>()
        {
            { LabelType.OperateStyle, "操作风格" },
            { LabelType.OperateTarget , "操作目标" },
            { LabelType.InvestableAssets , "可投资资产" },
            { LabelType.InvestableCycle , "可投资周期" },
            { LabelType.LifeStage , "人生阶段" },
            { LabelType.FinacialExperience , "理财经历" },
        };

        /// <summary>
        /// Only FinacialExperience has an entry: a RuleHandler combining a MetuxRule over all four
        /// options, given 都没买过 as a second list, and a GroupRule over the other three; Tab_Checked
        /// asks it which keys to clear.
        /// </summary>
        public static Dictionary<LabelType, RuleHandler<string>> CanbeMultiRules = new Dictionary<LabelType, RuleHandler<string>>()
        {
            {
                LabelType.FinacialExperience, new RuleHandler<string>(new List<IRule<string>>()
                    {
                        new MetuxRule<string>(new List<string>{ "买过基金", "炒过股票", "其他投资", "都没买过" },new List<string>{"都没买过" }),
                        new GroupRule<string>(new List<string>{ "买过基金", "炒过股票", "其他投资" })
                    }
                )
            }
        };

        /// <summary>
        /// The position of a key in this list sets the rank used by the name function below.
        /// </summary>
        private static Dictionary<LabelType, List<string>> MultiKycGroup = new Dictionary<LabelType, List<string>>()
        {
            {LabelType.FinacialExperience, new List<string>{ "买过基金", "炒过股票", "其他投资" } },
        };

        /// <summary>
        /// Names depend only on the last key in ControlList order, not on how many are picked.
        /// </summary>
        public static Dictionary<LabelType, Func<List<string>, string>> MultiKycMapping = new Dictionary<LabelType, Func<List<string>, string>>()
        {
            { LabelType.FinacialExperience , new Func<List<string>, string>((values) =>
            {
                if (values.Count == 0) return string.Empty;
                if (MultiKycGroup.TryGetValue(LabelType.FinacialExperience, out List<string> allValue))
                {
                    // IndexOf plus one: a last key of 炒过股票 gives 1 + 1 = 2 and 理财行家; 都没买过 is not
                    // in the list, giving -1 + 1 = 0 and 理财新人.
                    switch (allValue.IndexOf(values.Last()) + 1)
                    {
                        case 0:
                            return "理财新人";
                        case 1:
                            return "投资新秀";
                        case 2:
                            return "理财行家";
                        case 3:
                            return "资深投资";
                        default:
                            return "资深投资";
                    }
                }
                return string.Empty;
            }) },

        };
    }

    public class Cache
    {
        public List<string> Keys { get; set; }
        public string LabelName { get; set; }
    }

    /// <summary>
    /// Per-group state shared by the buttons, the header text and the save path, with a baseline
    /// key that tracks whether the user changed it.
    /// </summary>
    public class RuleGroupData : IValuable
    {
        public List<ToggleButton> ControlList { get; set; }

        public RuleHandler<string> RuleHandler { get; set; }

        /// <summary>
        /// Header TextBlock that PushLabelName fills with the name or a placeholder.
        /// </summary>
        public TextBlock Text { get; set; }

        public string GroupName { get; set; }

        public bool SupportMulti { get; set; }

        private string _initKey = string.Empty;
        private string _currentKey = string.Empty;

        public bool IsModified { get; private set; } = false;

        /// <summary>
        /// Any value unlike the baseline sets IsModified; setting the baseline value back does not
        /// clear it, only SetInit does.
        /// </summary>
        public string CurrentKey
        {
            get
            {
                return _currentKey;
            }
            set
            {
                if (!_initKey.Equals(value))
                {
                    IsModified = true;
                }
                _currentKey = value;
            }
        }

        /// <summary>
        /// 赋初值
        /// </summary>
        /// <param name="initKey"></param>
        public void SetInit(string initKey)
        {
            // StopDataFeed, via RecoverLabelStatus, and SetCurrentSelected use this to make the
            // saved or restored key the new baseline.
            _initKey = initKey;
            IsModified = false;
        }

        public string Id { get; set; }

        /// <summary>
        /// Display name set by PushLabelName, distinct from CurrentKey.
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Stored in each button's Tag to link the button to its option key and its group.
    /// </summary>
    public class RuleGroupItemData
    {
        public string Key { get; set; }
        public RuleGroupData GroupData { get; set; }
    }

    /// <summary>
    /// Record for both the upload and the cache file; the lowercase property names become the JSON
    /// field names unchanged.
    /// </summary>
    public class CloudLabel
    {
        public string id { get; set; }
        public string value { get; set; }
        public string uploadTime { get; set; }
        public string uploader { get; set; }
        public string scene { get; set; }
    }
}
