/*
 * Decides whether a user is internal: the user ID is checked against a fixed ID list, and the user
 * name and account against one fixed name list. The parameterless IsInner uses the values last
 * stored by Init.
 */
using System.Collections.Generic;

namespace Weldalio.Util
{
    public class InnerUser
    {
        private static List<string> _innerUserID = new List<string>    { 
            "100000001", "100000002", "100000003",
            "100000004", "100000005", "100000006",
            "100000007", "100000008", "100000009"};

        private static List<string> _innerUserNameOrAccount = new List<string>{
            "sample_user01", "sample_user02", "sample_user03", "sample_user04", "sample_user05", "sample_user06", "sample_user07", "sample_user08",
            "sample_user09", "sample_user10", "sample_user11", "sample_user12", "sample_user13"
        };

        /// <summary>The inner users' names and accounts (the monitor's user list, RuntimeMonitor.ListUsers).</summary>
        public static IReadOnlyList<string> InnerUserNames => _innerUserNameOrAccount;

        private static string _userID = string.Empty;
        private static string _userName = string.Empty;
        private static string _userAccount = string.Empty;

        /// <summary>
        /// Each call overwrites the stored user. Until the first call all three fields are empty,
        /// so IsInner() returns false.
        /// </summary>
        public static void Init(string userID, string userName, string userAccount)
        {
            _userID = userID;
            _userName = userName;
            _userAccount = userAccount;
        }

        public static bool IsInner()
        {
            return IsInner(_userID, _userName, _userAccount);
        }

        public static bool IsInner(string userID, string userName, string userAccount)
        {
            // The checks run in order ID, then name, then account, and the first match returns
            // true. Blank values are skipped, and matching is exact and case-sensitive because
            // List.Contains uses default string equality.
            if (!string.IsNullOrWhiteSpace(userID) && IsInnerByID(userID))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(userName) && IsInnerByName(userName))
            {
                return true;
            }

            // The account is compared with the same list used for names.
            if (!string.IsNullOrWhiteSpace(userAccount) && IsInnerByName(userAccount))
            {
                return true;
            }

            return false;
        }

        public static string GetUserID()
        {
            return _userID;
        }

        private static bool IsInnerByID(string userID)
        {
            return _innerUserID.Contains(userID);
        }

        private static bool IsInnerByName(string userName)
        {
            return _innerUserNameOrAccount.Contains(userName);
        }
    }
}
