/*
 * Verification results numbered -3 to 3: failures are negative, ok is 0, and the ok variants are
 * positive.
 */
namespace Weldalio.Sdk
{
	internal enum verify_code
	{
		not_allow_cur_client_version = -3,
		fail_reach_upper_limit,
		fail,
		ok,
		ok_user_not_registered,
		ok_internal_user,
		ok_test_user
	}
}
