/*
 * Keeps the login history for B2B records keyed by user name plus trading account type. UpdateUser
 * replaces an entry with the same name and type, FindUserhistoryRecord returns the newest match,
 * and DeleteUser removes entries only when it is given a type.
 */
namespace Product.B2B
{
    using Weldalio.Core;
    using Weldalio.Sdk;
    using System.Linq;

    public class UserRecordHistoryB2B : UserRecordHistory
    {
        public UserRecordHistoryB2B()
        {
        }
        public override void UpdateUser(UserRecord record)
        {
            UserRecordB2B recordB2B = record as UserRecordB2B;
            // Guests and records that are not UserRecordB2B go to the base logic.
            if (null!= recordB2B&&!recordB2B.IsGuest())
            {
                RemoveAll((it) =>
                {
                    // Trailing spaces are trimmed from stored names but not from the new name.
                    // Removing and then adding moves the record to the end, where the lookups
                    // treat it as newest.
                    return it.InputedUserName.TrimEnd().Equals(recordB2B.InputedUserName) && (it as UserRecordB2B)?.YWLBTypes == ((UserRecordB2B)record).YWLBTypes;
                });
                Add(record);
            }
            else
            {
                base.UpdateUser(record);
            }
        }
        public override UserRecord FindUserhistoryRecord(string InputedUserName, object parameter = null)
        {
            var records = this.Where(it => true);
            if (!string.IsNullOrEmpty(InputedUserName))
            {
                records = records.Where(record => record.InputedUserName == InputedUserName);
            }
            else
            {
                // With no name given, only non-guest records are candidates.
                records = records.Where(it => !it.IsGuest());
            }
            if (parameter is YWLBTypes ywlb)
            {
                records = records.Where(record => record is UserRecordB2B recordB2B && recordB2B.YWLBTypes == ywlb);
            }
            if (records.Any())
            {
                // The last record is the most recently added one.
                return records.Last();
            }
            else
            {
                return null;
            }
        }
        public override bool DeleteUser(string InputedUserName, object parameter = null)
        {
            // Without a YWLBTypes parameter nothing is removed, and true is still returned.
            if (parameter is YWLBTypes ywlb)
            {
                RemoveAll((it) =>
                {
                    return it.InputedUserName.Equals(InputedUserName) && (it as UserRecordB2B)?.YWLBTypes == ywlb;
                });
            }
            return true;
        }
        public UserRecordB2B FindLastUserRecord()
        {
            return this.LastOrDefault(it => it is UserRecordB2B) as UserRecordB2B;
        }
    }
}
