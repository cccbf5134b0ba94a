/*
 * Bundles a CompanyID, a CounterID and an ApiID as plain settable properties.
 */
namespace Flight.Company
{
    public class SettingCompany
    {
        public string CompanyID { get; set; }
        public int CounterID { get; set; }

        public int ApiID { get; set; }
    }
}
