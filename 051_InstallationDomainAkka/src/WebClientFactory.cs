/*
 * Returns a new WebClient on every call. Nothing else keeps it, so the caller must dispose it.
 */
using System.Net;

namespace InstallationDomain.Akka;

public static class WebClientFactory {
    public static WebClient GetClient() => new WebClient();
}
