// Stand-in for the DMS server (the "Ixdalin.CameraConfiguration" service, ixdalin-dms.exe) that
// 047_DMSAkka calls. It keeps its things in memory and serves only the calls the code makes, under
// /api/2: search things (25 a page, cursor), PUT and DELETE a thing, GET its certificate (its own
// self-signed RSA certificate, made at start), and POST a message to a thing's feature. A message
// carrying an RSA-OAEP encrypted password is decrypted with that certificate's key and stored as the
// thing's credentials password; any other message is counted on the feature.
using DMS.Stub;

DmsServer.Build(args).Run();
