/*
 * Holds page names as string constants, and nameof makes most values match the referenced names.
 */
namespace SelreDor.UI.Pages
{
	public readonly struct Pages
	{
		/// <summary>
		/// The empty string names the root page.
		/// </summary>
		public const string Root = "";
		public const string DipDetails = nameof(DipDetails);
		/// <summary>
		/// nameof(SystemSetup) yields "SystemSetup", not the constant's own name.
		/// </summary>
		public const string SYSTEM_SETUP = nameof(SystemSetup);
		public const string CloudConnector = nameof(CloudConnector);
		public const string NETWORK_DRIVES = "NetworkDrives";
		public const string About = nameof(About);
	}
}
