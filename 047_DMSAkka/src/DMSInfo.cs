/*
 * Thing id with certificate and mode; the short form leaves both empty.
 */
namespace DMS.Akka;

public sealed record DMSInfo(string Id, string Certificate, string Mode)
{
    public DMSInfo (string Id) : this(Id, string.Empty, string.Empty)
    { }
}
