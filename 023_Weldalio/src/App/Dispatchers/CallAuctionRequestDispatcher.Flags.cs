namespace App.Dispatchers
{
	internal partial class CallAuctionRequestDispatcher
	{
		/// <summary>
		/// The V1 period of the auction asked with the pre-open flag on either branch: 0x1d00
		/// (PeriodV1.AfterAuction), the value App.Parsing.CallAuctionDispatcher, the V2 request of the
		/// same parameters, sends in that place.
		/// </summary>
		private const int FrontRightRepairFlag = 0x1d00;
	}
}
