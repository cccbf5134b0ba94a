using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Web
{
    /// <summary>
    /// A guest registered through a web page (016's registerSuccess/restartClient): the guest records
    /// drop out of the history and the new account becomes the active one (the dispatchers themselves
    /// take the WPF browser, which does not load under Mono).
    /// </summary>
    public class GuestRegisteredTests
    {
        [Fact]
        public void Registered_guest_leaves_only_the_real_accounts_with_the_new_one_active()
        {
            var history = new UserRecordHistory();
            history.SetActiveUser(new UserRecord("alice", "cA==", true, false, false, string.Empty));
            history.SetActiveUser(new UserRecord("guest_123", "cA==", true, false, false, string.Empty));

            history.DeleteGuestUser();
            history.SetActiveUser(new UserRecord("bob", "cA==", true, false, false, string.Empty));

            Assert.Equal(new[] { "alice", "bob" }, history.ConvertAll(it => it.InputedUserName).ToArray());
            Assert.Equal("bob", history.GetActiveUser().InputedUserName);
        }
    }
}
