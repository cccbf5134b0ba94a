/*
 * Reads and writes five numbered security groups, a group count and loose config keys; each group
 * is set from code, market, name and origin strings and read back as one SecurityInformation.
 */
using System.Collections.Generic;
namespace Weldalio.Sdk.FuturePro
{
	public interface IIndexConfig
	{
        string WhereIsSeletioned();
		/// <summary>
		/// Returns the SecurityInformation entries found under the parent node named by the
		/// argument.
		/// </summary>
		List<SecurityInformation> Get_SecuirtyInformationList_With_XMLPosition(string parentNode);

        string GetAGoupCount();

        void Greate_Default_Doc();

        SecurityInformation GetA_One_SecurityInformation();

        SecurityInformation GetA_Two_SecurityInformation();

        SecurityInformation GetA_Three_SecurityInformation();

        SecurityInformation GetA_Four_SecurityInformation();

        SecurityInformation GetA_Five_SecurityInformation();

        bool SetAGoupCount(string value);

        /// <summary>
        /// The five group setters share one parameter shape, but this one spells WhereFrom with a
        /// capital letter where the others use whereFrom, which matters to callers passing named
        /// arguments.
        /// </summary>
        void SetA_One_Group(string security_code, string security_market, string security_name, string WhereFrom);

        void SetA_Two_Group(string security_code, string security_market, string security_name, string whereFrom);

        void SetA_Three_Group(string security_code, string security_market, string security_name, string whereFrom);

        void SetA_Four_Group(string security_code, string security_market, string security_name, string whereFrom);

        void SetA_Five_Group(string security_code, string security_market, string security_name, string whereFrom);

		void SetConfigState(string key, string value);

    }
}
