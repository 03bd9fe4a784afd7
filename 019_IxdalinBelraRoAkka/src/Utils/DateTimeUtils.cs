/*
 * Appends the last space-separated token of the culture-dependent default text, usually the
 * offset, to the sortable "s" form.
 */
using System.Globalization;


namespace Ixdalin.BelraRo.Akka.Utils;

internal static class DateTimeUtils
{
	public static string DateTimeToUTCString(DateTimeOffset d)
	{
        string timeZone = d.ToString().Split(" ", StringSplitOptions.None).LastOrDefault();

		return d.ToString("s", CultureInfo.InvariantCulture) + timeZone;
	}
}
