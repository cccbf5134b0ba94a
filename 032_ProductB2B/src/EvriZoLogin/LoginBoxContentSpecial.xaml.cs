/*
 * A login panel that offers only client-number accounts and switches its verification options and
 * trade-routing list by the selected business category. Routing entries are parsed from two SYSTEM
 * settings into lists when the user controls are initialized, and one two-way binding maps the
 * model's selected routing value to a combo box item drawn from both lists. When the category
 * changes, the combo box source, the auto-login visibility and the verification items move to that
 * category's set, and a saved history record, when found, restores the window values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk.Auth;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Windows.Controls;
using Weldalio.Core.Protocols;
using System.Windows.Data;
using Product.B2B.BaseControl;

namespace Product.B2B.EvriZoLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.ClientID, "客户号"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem( VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem( VerifyType.DynamicToken, "玖天卫士"),
            new VerifyListItem( VerifyType.UKey, "玖天优盾"),
        };

        /// <summary>
        /// Same entries as VerifyComboxItems, but a separate list that is handed to the
        /// verification model only for the Xinyong category.
        /// </summary>
        protected List<VerifyListItem> XinyongVerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem( VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem( VerifyType.DynamicToken, "玖天卫士"),
            new VerifyListItem( VerifyType.UKey, "玖天优盾"),
        };


        /// <summary>
        /// Filled once by InitServerRoutingComboxSource and used as the routing source for every
        /// category except Xinyong.
        /// </summary>
        protected List<TradeRoutingListItem> WtServerTypes { get; } = new List<TradeRoutingListItem>();

        protected List<TradeRoutingListItem> XyServerTypes { get; } = new List<TradeRoutingListItem>();

        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
            L2LoginModel.L2LoginTypes = L2LoginTypes.Clientid;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
            InitAccountBranchSource();
            InitServerRoutingComboxSource();
            // Must run after InitServerRoutingComboxSource, because the converter parameter is a
            // new list copied from both routing lists at this moment, so entries added later would
            // not be found.
            InitServerRoutingCombox();
            this.LoginModel.IsLinkFast = IsLinkFast.False;
        }

        private void InitServerRoutingComboxSource()
        {
            var wts = GetServerTypes("WT_SERVER_TYPE_LIST");
            var rzrqs = GetServerTypes("XY_SERVER_TYPE_LIST");

            WtServerTypes.AddRange(wts);
            XyServerTypes.AddRange(rzrqs);
        }

        public static List<TradeRoutingListItem> GetServerTypes(string key)
        {
            try
            {
                List<TradeRoutingListItem> list = new List<TradeRoutingListItem>();
                var ss = TradeIniReader.Instanse.GetSetting("SYSTEM", key);
                if (!string.IsNullOrWhiteSpace(ss))
                {
                    // Values alternate type and description, so "1|A|x|B|3" gives only (1, "A"):
                    // "x" fails to parse as an integer and the trailing "3" has no description.
                    var seqs = ss.Split('|');
                    int count = seqs.Length;
                    for (var i = 0; i < count; i += 2)
                    {
                        var type = seqs[i].Trim();
                        var desc = "";
                        if (i + 1 < count)
                        {
                            desc = seqs[i + 1].Trim();
                        }
                        if (!string.IsNullOrEmpty(type)
                            && !string.IsNullOrEmpty(desc)
                            && int.TryParse(type, out int n))
                        {
                            // The integer is cast without a range check, so any number becomes a
                            // TradeRoutingTypes value.
                            TradeRoutingListItem item = new TradeRoutingListItem((TradeRoutingTypes)n, desc);
                            list.Add(item);
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty list returned, so initialization carries on
                // with no routing entries.
                Logger.Error("GetServerTypes Error " + ex.ToString(), true);
                return new List<TradeRoutingListItem>();
            }
        }


        private void InitServerRoutingCombox()
        {
            List<TradeRoutingListItem> values = new List<TradeRoutingListItem>();
            values.AddRange(WtServerTypes);
            values.AddRange(XyServerTypes);
            Binding b = new Binding(nameof(LoginModel.RoutingTypesSelectedValue));
            b.Converter = new TradeRoutingTypesSelectedConverter();
            // Two-way, so picking an item writes the converted value back to
            // RoutingTypesSelectedValue.
            b.Mode = BindingMode.TwoWay;
            b.ConverterParameter = values;
            YwlbBranchCombox.SetBinding(ComboBox.SelectedItemProperty, b);

        }


        protected override void YWLBTypesChanged(object sender, RoutedEventArgs e)
        {
            var verifyValues = VerifyComboxItems;
            YWLBTypes yWLBTypes = LoginModel.YWLBTypesSelectedValue;
            Visibility vibility = Visibility.Hidden;
            var ywbValues = WtServerTypes;
            if (LoginModel.YWLBTypesSelectedValue == YWLBTypes.Xinyong)
            {
                verifyValues = XinyongVerifyComboxItems;
                vibility = Visibility.Visible;
                ywbValues = XyServerTypes;
            }
            YwlbBranchCombox.ItemsSource = ywbValues;

            LoginModel.AutoLoginPtjyVisibility = vibility;
            // Only None and Auto are switched; any other AutoLoginPtjy value is kept whatever the
            // visibility.
            if (vibility == Visibility.Visible && LoginModel.AutoLoginPtjy == LoginOtherAccount.None)
            {
                LoginModel.AutoLoginPtjy = LoginOtherAccount.Auto;
            }
            else if(vibility != Visibility.Visible && LoginModel.AutoLoginPtjy == LoginOtherAccount.Auto)
            {
                LoginModel.AutoLoginPtjy = LoginOtherAccount.None;
            }

            this.VerifyModel.AllVerifyTypeItems = verifyValues;
            // The history lookup uses an empty string and the current category.
            var record = Weldalio.Sdk.NewProtocol.UserRecordHistory.FindUserhistoryRecord("", yWLBTypes) as UserRecordB2B;
            if (record == null)
            {
                // With no saved record, routing falls back to the first entry of the current list,
                // or UnKnow when that list is empty.
                if (ywbValues.Any())
                {
                    LoginModel.RoutingTypesSelectedValue = ywbValues.First().Type;
                }
                else
                {
                    LoginModel.RoutingTypesSelectedValue = TradeRoutingTypes.UnKnow;
                }
            };
            // Called even when no record was found.
            LoginBoxContent_RevertWindowValue(this, record);
        }

    }
}
