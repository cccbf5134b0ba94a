using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	public static partial class DataCenterExtension
	{
		/// <summary>
		/// Maps a listed US market to the BATS feed market that carries its quotes, keeping the
		/// code (023's DataCenterExtension, whose callers call it as an extension). NYSE and AMEX
		/// go to BatsNyse, and both NASDAQ markets go to BatsNsdq. Any other security is returned
		/// as the same instance, not a copy.
		/// </summary>
		public static Security GetActualSecurityV2(this Security sourceSecurity)
		{
			Security newSecurity = sourceSecurity;
			if (sourceSecurity.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
			{
				newSecurity = new Security(Markets.UsaBatsNyse, sourceSecurity.Code);
			}
			else if (sourceSecurity.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
			{
				newSecurity = new Security(Markets.UsaBatsNsdq, sourceSecurity.Code);
			}

			return newSecurity;
		}
	}
}
