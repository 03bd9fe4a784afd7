// Stand-in for the Remote Portal's REST server that 022_IxdalinRemotePortalAkkaHttp calls. It serves
// GET user/companies over HTTPS with Basic authentication: the companies of a configured user
// (appsettings.json, section Users), 401 for an unknown user or a wrong password. It serves HTTPS with
// a self-signed certificate made at start for its host name (setting HostName), written as PEM to the
// file named by the setting CertificateFile when one is given, so a client can trust it.
using RemotePortal.Stub;

var certificate = RemotePortalServer.CreateCertificate(RemotePortalServer.HostName(args));
RemotePortalServer.Build(args, certificate).Run();
