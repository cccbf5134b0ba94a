/*
 * Holds the bindable state of a login screen: product name and logo, two icon buttons,
 * business-type and trade-routing selections, account and branch combo boxes, account and password
 * text, checkbox states and progress values. Each property writes its backing field through the
 * base class's SetProperty, so bound views are told of updates. The constructor fills display
 * defaults. Four methods trigger one-shot UI actions by flipping a bool from false to true:
 * focusing an input, resetting progress and completing progress.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Product.B2B
{
    /// <summary>
    /// Nothing in this class fills the lists or reads the entered texts; callers set and read them
    /// through the properties, and the class adds only defaults and the pulse methods.
    /// </summary>
    public class LoginViewModel : NotifyPropertyChanged
    {
        #region 变量
        private string productName;
        private ImageSource logoImgSource;
        private WeldalioIcon settingBtnIcon;
        private WeldalioIcon hardwareBtnIcon;

        /// <summary>
        /// The constructor does not set this, so it holds its enum's default value until a caller
        /// assigns one.
        /// </summary>
        private YWLBTypes ywlbTypesSelectedValue;
        private TradeRoutingTypes routingTypesSelectedValue;

        /// <summary>
        /// Reference fields the constructor leaves unset, such as this list and its selected item,
        /// stay null until assigned, so readers and bindings must handle null.
        /// </summary>
        private List<AccountListItem> accountComboxItemsSource;
        private AccountListItem accountComboxSelectedItem;

        private LoginOtherAccount autoLoginRzrq;
        private LoginOtherAccount autoLoginPtjy;
        private Visibility autoLoginPtjyVisibility;
        private IsLinkFast isLinkFast;

        /// <summary>
        /// Starts Collapsed from the constructor, so the branch box takes no layout space until a
        /// caller makes it visible.
        /// </summary>
        private Visibility branchComboxVisibility;
        private List<BranchInfo> branchComboxItemsSource;
        private BranchInfo branchComboxSelectedItem;

        private string accountText;
        private string passwordText;
        private bool accountInputBoxFocus;
        private bool passwordInputBoxFocus;
        private bool hiddenBoxChecked;
        private bool rememberBoxChecked;
        private bool agreementChecked;
        /// <summary>
        /// The constructor never assigns this, so it keeps the default Visibility value, Visible,
        /// unlike the other visibility fields.
        /// </summary>
        private Visibility agreementVisibility;

        private Dictionary<double, double> processDictionaryValue;
        /// <summary>
        /// SetProcessReset and SetProcessComplete leave these flags true after each call; only the
        /// first step of the next such call sets them back to false.
        /// </summary>
        private bool processIsReset;
        private bool processIsComplete;
        #endregion 变量

        #region 属性
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName
        {
            get => productName;
            set => SetProperty(ref productName, value);
        }
        public ImageSource LogoImgSource
        {
            get => logoImgSource;
            set => SetProperty(ref logoImgSource, value);
        }
        public WeldalioIcon SettingBtnIcon
        {
            get => settingBtnIcon;
            set => SetProperty(ref settingBtnIcon, value);
        }
        public WeldalioIcon HardwareBtnIcon
        {
            get => hardwareBtnIcon;
            set => SetProperty(ref hardwareBtnIcon, value);
        }

        /// <summary>
        /// 登录下拉列表选中值-业务类别
        /// </summary>
        public YWLBTypes YWLBTypesSelectedValue
        {
            get => ywlbTypesSelectedValue;
            set => SetProperty(ref ywlbTypesSelectedValue, value);
        }
        /// <summary>
        /// 登录下拉列表选中值-交易路线
        /// </summary>
        public TradeRoutingTypes RoutingTypesSelectedValue
        {
            get => routingTypesSelectedValue;
            set => SetProperty(ref routingTypesSelectedValue, value);
        }

        /// <summary>
        /// 帐号combox的数据源
        /// </summary>
        public List<AccountListItem> AccountComboxItemsSource
        {
            get => accountComboxItemsSource;
            set => SetProperty(ref accountComboxItemsSource, value);
        }
        /// <summary>
        /// 帐号combox选中项
        /// </summary>
        public AccountListItem AccountComboxSelectedItem
        {
            get => accountComboxSelectedItem;
            set => SetProperty(ref accountComboxSelectedItem, value);
        }

        public LoginOtherAccount AutoLoginRzrq
        {
            get => autoLoginRzrq;
            set => SetProperty(ref autoLoginRzrq, value);
        }
        public LoginOtherAccount AutoLoginPtjy
        {
            get => autoLoginPtjy;
            set => SetProperty(ref autoLoginPtjy, value);
        }
        public Visibility AutoLoginPtjyVisibility
        {
            get => autoLoginPtjyVisibility;
            set => SetProperty(ref autoLoginPtjyVisibility, value);
        }
        public IsLinkFast IsLinkFast
        {
            get => isLinkFast;
            set => SetProperty(ref isLinkFast, value);
        }

        /// <summary>
        /// 营业部combox的显示控制
        /// </summary>
        public Visibility BranchComboxVisibility
        {
            get => branchComboxVisibility;
            set => SetProperty(ref branchComboxVisibility, value);
        }
        /// <summary>
        /// 营业部combox的数据源
        /// </summary>
        public List<BranchInfo> BranchComboxItemsSource
        {
            get => branchComboxItemsSource;
            set => SetProperty(ref branchComboxItemsSource, value);
        }
        /// <summary>
        /// 营业部combox选中项
        /// </summary>
        public BranchInfo BranchComboxSelectedItem
        {
            get => branchComboxSelectedItem;
            set => SetProperty(ref branchComboxSelectedItem, value);
        }

        /// <summary>
        /// 帐号输入的内容
        /// </summary>
        public string AccountText
        {
            get => accountText;
            set => SetProperty(ref accountText, value);
        }
        /// <summary>
        /// 密码输入的内容
        /// </summary>
        public string PasswordText
        {
            get => passwordText;
            set => SetProperty(ref passwordText, value);
        }
        /// <summary>
        /// 是否获取帐号输入框的焦点（通过改变这个属性的值，让Xaml中的Behavior监听到，然后改变帐号输入框的焦点）
        /// </summary>
        public bool AccountInputBoxFocus
        {
            get => accountInputBoxFocus;
            set => SetProperty(ref accountInputBoxFocus, value);
        }
        /// <summary>
        /// 是否获取密码输入框的焦点（通过改变这个属性的值，让Xaml中的Behavior监听到，然后改变密码输入框的焦点）
        /// </summary>
        public bool PasswordInputBoxFocus
        {
            get => passwordInputBoxFocus;
            set => SetProperty(ref passwordInputBoxFocus, value);
        }
        /// <summary>
        /// 连续5天隐藏资产，是否隐藏的checkbox状态
        /// </summary>
        public bool HiddenBoxChecked
        {
            get => hiddenBoxChecked;
            set => SetProperty(ref hiddenBoxChecked, value);
        }
        public bool RememberBoxChecked
        {
            get => rememberBoxChecked;
            set => SetProperty(ref rememberBoxChecked, value);
        }
        public bool AgreementChecked
        {
            get => agreementChecked;
            set => SetProperty(ref agreementChecked, value);
        }
        public Visibility AgreementVisiblity
        {
            get => agreementVisibility;
            set => SetProperty(ref agreementVisibility, value);
        }

        public Dictionary<double, double> ProcessDictionaryValue
        {
            get => processDictionaryValue;
            set => SetProperty(ref processDictionaryValue, value);
        }
        public bool ProcessIsReset
        {
            get => processIsReset;
            set => SetProperty(ref processIsReset, value);
        }
        public bool ProcessIsComplete
        {
            get => processIsComplete;
            set => SetProperty(ref processIsComplete, value);
        }

        #endregion

        #region 构造
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public LoginViewModel()
        {
            // Reads ProductInfo.Current while the object is being built, so that must be available
            // before the view model is created.
            ProductName = Languages.GetCurrentLanguageText(ProductInfo.Current.ProductName, true);
            LogoImgSource = WindowCaptionBar.CreateIconImageSource();
            // Both icons pass LoginBrushKeys.Foreground3 for both brush arguments and differ only
            // in the drawing key.
            SettingBtnIcon = new WeldalioIcon("DrawingGroup.Login.Settings", LoginBrushKeys.Foreground3, LoginBrushKeys.Foreground3);
            HardwareBtnIcon = new WeldalioIcon("DrawingGroup.BlockLinkScroll", LoginBrushKeys.Foreground3, LoginBrushKeys.Foreground3);
            // Collapsed takes no layout space, while Hidden on the auto-login row reserves its
            // space, so showing that row later does not shift the layout.
            BranchComboxVisibility = Visibility.Collapsed;
            AutoLoginPtjyVisibility = Visibility.Hidden;
            // Both auto-login choices start at None, the fast-link flag at True, and routing at
            // UnKnow until a selection is made.
            AutoLoginPtjy = LoginOtherAccount.None;
            AutoLoginRzrq = LoginOtherAccount.None;
            IsLinkFast = IsLinkFast.True;
            RoutingTypesSelectedValue = TradeRoutingTypes.UnKnow;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 设置账号输入框获取焦点
        /// </summary>
        public void SetAccountInputBoxFocus()
        {
            // Setting false first forces a real false-to-true change on every call, even when the
            // flag is already true from an earlier call, so a listener that reacts to changes
            // fires each time. Without the reset, a second call would set true to true and might
            // raise no notification.
            AccountInputBoxFocus = false;
            AccountInputBoxFocus = true;
        }

        /// <summary>
        /// 设置密码输入框获取焦点
        /// </summary>
        public void SetPasswordInputBoxFocus()
        {
            // Uses the same pulse as the account box, so the password box gets focus on each call,
            // and the flag stays true afterwards.
            PasswordInputBoxFocus = false;
            PasswordInputBoxFocus = true;
        }

        /// <summary>
        /// 触发进度重置
        /// </summary>
        public void SetProcessReset()
        {
            // Pulses the reset flag the same way, so repeated resets each produce a change; the
            // order matters, because true then false would leave the flag off.
            ProcessIsReset = false;
            ProcessIsReset = true;
        }

        /// <summary>
        /// 触发进度完成
        /// </summary>
        public void SetProcessComplete()
        {
            // Completion uses the same pulse but does not clear ProcessIsReset, so after both
            // calls both flags read true.
            ProcessIsComplete = false;
            ProcessIsComplete = true;
        }
        #endregion 方法
    }
}
