/*
 * Stores and persists the login accounts a user has entered. UserRecord holds one account's name,
 * saved password, expiry, prompt flag and account type, and round-trips them through an XML
 * element. UserRecordHistory is a list of these plus the name of the latest non-guest login, and
 * it matches records by user name. Save writes the history's XML as URL-safe Base64 text, and
 * ImportConfig rebuilds records from such XML, optionally as a subclass. Guests are recognised by
 * the "guest_" name prefix and are registered through UserCenter when none is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 用户记录
    /// </summary>
    public class UserRecord : IConfigable
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string InputedUserName { get; set; } = string.Empty;

        /// <summary>
        /// 是否保存密码
        /// </summary>
        public bool IsPasswordSaved { get; set; } = true;

        /// <summary>
        /// 密码
        /// </summary>
        public string SavedPassword { get; set; } = string.Empty;

        /// <summary>
        /// 密码到期时间戳
        /// </summary>
        public string ExpireTimestamp { get; set; } = string.Empty;

        /// <summary>
        /// 是否是Oauth登录
        /// </summary>
        public bool IsOAuthLogin { get; set; }

        /// <summary>
        /// 是否需要提示修改密码
        /// </summary>
        public bool NeetPromptChangePassword { get; set; }

        public AuthAccountType AccountType { get; set; }
        public AuthTokenV1 Token { get; set; }

        private string guest_user_prefix { get; } = "guest_";


        public UserRecord()
        {
        }

        public UserRecord(string userName, string password, bool isPasswordSaved, bool isOauthLogin, bool need_prompt_change_password, string exprireTimestamp)
        {
            // Only the user name has trailing whitespace trimmed; the password and other values
            // are kept as given.
            InputedUserName = userName.TrimEnd();
            SavedPassword = password;
            IsPasswordSaved = isPasswordSaved;
            IsOAuthLogin = isOauthLogin;
            ExpireTimestamp = exprireTimestamp;
            NeetPromptChangePassword = need_prompt_change_password;
        }
        public virtual bool IsGuest()
        {
            return InputedUserName.StartsWith(guest_user_prefix);
        }

        public virtual bool IsBad()
        {
            return string.IsNullOrEmpty(InputedUserName);
        }

        /// <summary>
        /// IsOAuthLogin and Token are not written, so they come back at their defaults after a
        /// round trip; AccountType is written as its integer value.
        /// </summary>
        public virtual XElement ExportConfig()
        {
            return new XElement("UserRecord",
                new XAttribute("InputedUserName", InputedUserName),
                new XAttribute("SavedPassword", SavedPassword),
                new XAttribute("IsPasswordSaved", IsPasswordSaved),
                new XAttribute("NeetPromptChangePassword", NeetPromptChangePassword),
                new XAttribute("ExpireTimestamp", ExpireTimestamp),
                new XAttribute("AccountType", (int)AccountType)
            );
        }

        public virtual void ImportConfig(XElement xe)
        {
            // The five attributes read here must be present, or .Value on the null result throws.
            // XAttribute writes bools as "true" or "false", which is what the comparisons expect.
            InputedUserName = xe.Attribute("InputedUserName").Value;
            SavedPassword = xe.Attribute("SavedPassword").Value;
            IsPasswordSaved = xe.Attribute("IsPasswordSaved").Value == "true";
            NeetPromptChangePassword = xe.Attribute("NeetPromptChangePassword").Value == "true";
            ExpireTimestamp = xe.Attribute("ExpireTimestamp").Value;

            var atr = xe.Attribute("AccountType");
            // AccountType is optional: a missing or non-integer value leaves the current one.
            if (atr != null && int.TryParse(atr.Value, out int at))
            {
                AccountType = (AuthAccountType)at;
            }
        }
    }

    /// <summary>
    /// UserRecord历史记录
    /// </summary>
    public class UserRecordHistory : List<UserRecord>, IConfigable
    {
        /// <summary>
        /// 最近登录的用户名
        /// </summary>
        public string ActiveUserName { get; set; } = string.Empty;

        /// <summary>
        /// 获取最近登录的用户
        /// </summary>
        /// <returns></returns>
        public UserRecord GetActiveUser()
        {
            return FindUserhistoryRecord(ActiveUserName);
        }

        /// <summary>
        /// 设置最近登录的用户
        /// </summary>
        /// <param name="record"></param>
        public void SetActiveUser(UserRecord record)
        {
            // The record is always stored, but a guest never becomes active, so ActiveUserName
            // keeps the last non-guest login.
            UpdateUser(record);

            if (!record.IsGuest())
            {
                ActiveUserName = record.InputedUserName;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="record"></param>
        public virtual void UpdateUser(UserRecord record)
        {
            // Stored names are trimmed before comparing, but the incoming name is not. Matches are
            // removed and the record is appended, so an updated user moves to the end of the list.
            RemoveAll(it => it.InputedUserName.TrimEnd().Equals(record.InputedUserName));
            Add(record);
        }

        /// <summary>
        /// Reuses a stored guest if there is one; otherwise it registers a new guest and returns
        /// that record without adding it to the history. If registration fails, the name is empty,
        /// so the record IsBad and is not a guest.
        /// </summary>
        public async Task<UserRecord> GetGuestUser()
        {
            var guestRecord = this.FirstOrDefault(it => it.IsGuest());
            if (guestRecord == null)
            {
                var record = new UserRecord();
                var user_info = await UserCenter.RegisterNewGuestUserAsync();
                record.SavedPassword = user_info.Item2;
                record.InputedUserName = user_info.Item1;
                return record;
            }
            else
            {
                return guestRecord;
            }
        }

        public virtual bool DeleteUser(string InputedUserName, object parameter = null)
        {
            // Matches the exact, untrimmed name, and returns true whether or not anything was
            // removed.
            RemoveAll(it => it.InputedUserName.Equals(InputedUserName));
            return true;
        }

        /// <summary>Drops the guest accounts' records (a guest who has registered signs in under the new account).</summary>
        public virtual void DeleteGuestUser()
        {
            RemoveAll(it => it.IsGuest());
        }

        public virtual UserRecord FindUserhistoryRecord(string InputedUserName, object parameter = null)
        {
            IEnumerable<UserRecord> filterUserRecord = this.Where(record => record.InputedUserName == InputedUserName);
            if (filterUserRecord.Any())
                return filterUserRecord.First();
            else
                return null;
        }

        public bool Exists(string InputedUserName)
        {
            return this.Any(record => record.InputedUserName == InputedUserName);
        }

        public XElement ExportConfig()
        {
            XElement root_xe = new XElement("UserRecordHistory");
            root_xe.SetAttributeValue("ActiveUser", ActiveUserName);

            ForEach(record =>
            {
                XElement ele = record.ExportConfig();
                root_xe.Add(ele);
            });

            return root_xe;
        }

        public void Save(string Path)
        {
            try
            {
                XElement ele = ExportConfig();

                // The XML text is encoded to UTF-8 bytes, then to URL-safe Base64, and written as
                // ASCII. Any failure is logged at info level and not rethrown, so the caller
                // cannot tell a save failed.
                var base64 = AppAbilityControler.Base64.Encode(Base64Type.URLSafe, System.Text.Encoding.UTF8.GetBytes(ele.ToString()));

                System.IO.File.WriteAllText(Path, base64, System.Text.Encoding.ASCII);
            }
            catch (Exception ex)
            {
                Logger.Info(ex.ToString(), true);
            }
        }

        public void ImportConfig(XElement xe)
        {
            ImportConfig(xe, null);
        }

        public void ImportConfig(XElement xe, Type type)
        {
            // ActiveUser must be present, or .Value throws. Records are appended without clearing
            // the list, so importing twice duplicates entries.
            var users = xe.Elements("UserRecord");
            ActiveUserName = xe.Attribute("ActiveUser").Value;

            foreach (var ele in users)
            {
                UserRecord record = null;
                if (type != null)
                {
                    // type names a UserRecord subclass, which is created from its own assembly by
                    // its parameterless constructor. If that gives null or a non-UserRecord, a
                    // plain UserRecord is used.
                    record = type.Assembly.CreateInstance(type.ToString()) as UserRecord;
                }

                record = record ?? new UserRecord();
                record.ImportConfig(ele);

                this.Add(record);
            }
        }
    }
}
