/*
 * Holds shared string constants used as keys for cached data.
 */
namespace SelreDor.UI
{
	public static class Cache
	{
		// Keys
		public const string HardwareDetailsKey = "HARDWARE_DETAILS";
	}
}
