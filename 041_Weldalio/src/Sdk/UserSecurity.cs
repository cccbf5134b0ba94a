/*
 * Extends Security with a list of user-defined fields and builds such objects in bulk.
 * TransToValueSettedUserSecuritiesDic creates each field from the configured field types, fills
 * quote-backed fields from one real-time request covering all securities, and lets the remaining
 * fields compute their own values. The list variant returns just the dictionary's values.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    public class UserSecurity : Security
    {
        public List<UserSecurityField> UserSecurityFields { get; set; } = new List<UserSecurityField>();
        public UserSecurity(Market market, string code_string) : base(market, code_string) { }
        /// <summary>
        /// Copies only market and code; the field list starts empty.
        /// </summary>
        public UserSecurity(Security security) : base(security.Market, security.Code) { }
        public Security ToSecurity()
        {
            return new Security(Market, Code);
        }
        public static List<UserSecurity> FromSecurities(IEnumerable<Security> securities)
        {
            // Unlike the async builders, this leaves every UserSecurityFields list empty.
            return securities.Select(s => new UserSecurity(s)).ToList();
        }

        public async static Task<List<UserSecurity>> TransToValueSettedUserSecurities(IEnumerable<Security> securities)
        {
            var dic = await TransToValueSettedUserSecuritiesDic(securities);
            return dic.Values.ToList();
        }
        public async static Task<Dictionary<Security, UserSecurity>> TransToValueSettedUserSecuritiesDic(IEnumerable<Security> securities)
        {
            var userSecuritiess = new Dictionary<Security, UserSecurity>();

            // The request is made only when at least one configured field needs a quote; otherwise
            // even fields that compute their own values are not created.
            if (UserSecurityFieldConfig.ConfigedFieldOfQuote.Any() && securities.Any())
            {
                HashSet<QuoteField> reqFields = new HashSet<QuoteField>(UserSecurityFieldConfig.ConfigedFieldOfQuote);
                var data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, reqFields);
                var rt = new RealtimeReplyDataWithCache(data, securities, reqFields);


                foreach (var security in securities)
                {
                    // Securities that compare equal are handled once, and the first occurrence
                    // wins.
                    if (!userSecuritiess.ContainsKey(security))
                    {
                        var userSecurity = new UserSecurity(security);
                        // Fresh field instances are made per security, so values are never shared;
                        // an unmapped field type throws NotImplementedException here.
                        userSecurity.UserSecurityFields.AddRange(UserSecurityFieldTypeToClass.ToFieldClasses(UserSecurityFieldConfig.ConfigUserSecurityFieldTypes));
                        foreach (var field in userSecurity.UserSecurityFields)
                        {
                            if (field.QuoteField != null)
                            {
                                // A security or field missing from the reply leaves FieldValue
                                // null and is only logged, so the result still contains that
                                // security.
                                if (rt.Data.TryGetValue(security, out var fields) && fields.TryGetValue(field.QuoteField, out var v))
                                {
                                    field.FieldValue = v.ValueAsString();
                                }
                                else
                                {
                                    Logger.Error($"{nameof(TransToValueSettedUserSecuritiesDic)}未请求到股票字段{security},{field.QuoteField}", true);
                                }
                            }
                            else
                            {
                                field.UpdateFieldValue(userSecurity);
                            }
                        }
                        userSecuritiess[security] = userSecurity;
                    }
                }
            }
            else
            {
                foreach (var security in securities)
                {
                    if (!userSecuritiess.ContainsKey(security))
                    {
                        userSecuritiess.Add(security, new UserSecurity(security));
                    }
                }
            }
            return userSecuritiess;
        }
        public override string ToString()
        {
            // Field values follow code and market in configured order: code 600000 with values
            // 10.5 and 1700000000 gives 600000,<market>,10.5,1700000000, and a null value shows as
            // an empty slot.
            return $"{Code},{Market},{string.Join(",", UserSecurityFields.Select(s => s.FieldValue))}";
        }

    }
}
