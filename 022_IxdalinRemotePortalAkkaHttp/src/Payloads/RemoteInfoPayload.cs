/*
 * Record holding one remote portal URL, compared by value.
 */
namespace Ixdalin.RemotePortal.Akka.Http.Payloads
{
    public record RemoteInfoPayload
    {
        public string? Remote_Portal_Url { get; set; }
    }
}
