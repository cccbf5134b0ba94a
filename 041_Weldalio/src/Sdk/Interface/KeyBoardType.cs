namespace Weldalio.Sdk.Interface
{
	/// <summary>
	/// Default_type is 0, so an unset keyBoardType means Default_type.
	/// </summary>
	public enum KeyBoardType
	{
		Default_type,
		Only_Stocks,
		// 076's full-screen presentation sets it on its keyboard elf.
		Percent
	}
}
