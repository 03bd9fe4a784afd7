/*
 * Holds one notification duration in milliseconds, with Options giving the fixed name
 * "Notification".
 */
namespace SelreDor.UI.Configuration;

public class NotificationOptions
{
    public static string Options => "Notification";

    public short DurationInMiliseconds { get; set; }
}
