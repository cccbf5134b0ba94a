using System.Windows.Controls;

namespace Product.B2B.BaseControl
{
    /// <summary>
    /// The delete button on an entry of the account history menu: it keeps the entry's record and
    /// menu item, so that a click removes both.
    /// </summary>
    public class AccountDeleteButton : Button
    {
        public UserRecordB2B Record { get; set; }

        public MenuItem ParentMenuItem { get; set; }
    }
}
