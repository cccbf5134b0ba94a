/*
 * Enumerates three selection modes, each pinned to an explicit integer value.
 */
namespace Module.SecurityList 
{
	public enum selected_mode
	{
		/// <summary>
		/// Zero, so default(selected_mode) is normal.
		/// </summary>
		normal = 0,
		first = 1,
		last = 2
	}
}
