// Stand-in for the "Ixdalin.CloudConnector" Windows service, the local cloud connector that the UI
// (parts 065 and 022) calls over HTTP. It keeps the device's certificate and provisioning in memory
// and serves only the calls the code makes: GET/DELETE certificate, POST certificate/create, GET/POST/
// DELETE provisioning, GET suiteconnstatus and GET remoteinfo. Certificate creation and provisioning
// answer 202 and then call the UI back on the callback URL the request carried; removing the
// provisioning calls that URL back too.
using CloudConnector.Stub;

CloudConnectorServer.Build(args).Run();
