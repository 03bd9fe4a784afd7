/*
 * Turns DMS commands into ordered HTTP request descriptions built from the URL templates and
 * settings in the held DMSConfig, without sending anything. MapHttpRequestSequence is the entry
 * point: it sends each command to a builder for its kind. That builder uses the private
 * Build*Request helpers to fill placeholders such as {thingId} and prefix FinalBaseUrl. Adding or
 * modifying a camera may also encrypt the camera password with the DMS certificate's RSA public
 * key for a login message. The other members expose config lookups: the expected status codes for
 * each request name and the request timeout.
 */
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Services.Interfaces;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DMS.Akka.Services
{
    public sealed class DMSService : IDMSService
    {
        private DMSConfig _dmsConfig;

        public DMSService(DMSConfig dmsConfig)
        {
            _dmsConfig = dmsConfig;
        }

        /// <summary>
        /// Produces one inner sequence per command, in command order, so the outer list lines up
        /// with the input. An unknown command kind yields an empty inner list rather than being
        /// skipped. A null or blank DMS id, or no commands, returns an empty outer list.
        /// </summary>
        public IEnumerable<IEnumerable<HttpRequest>> MapHttpRequestSequence(DMSInfo dmsInfo, IEnumerable<DMSCommand> commands, IDictionary<string, string> parameters)
        {
            IList<IEnumerable<HttpRequest>> httpRequestSequence = new List<IEnumerable<HttpRequest>>();
            //Check if DMS info exist
            if (dmsInfo == null || string.IsNullOrWhiteSpace(dmsInfo.Id))
            {
                return httpRequestSequence;
            }
            if(commands == null || commands.Count() <= 0)
            {
                return httpRequestSequence;
            }
            foreach (DMSCommand command in commands)
            {
                IEnumerable<HttpRequest> currentCommandRequests;
                switch (command.Command)
                {
                    // Adding and modifying a camera build identical requests; nothing here tells
                    // them apart.
                    case DMSCommandType.addCamera:
                    case DMSCommandType.modifyCamera:
                        currentCommandRequests = this.GetUpdateCameraRequests(command.Id, command.Url, command.Username, command.Password, dmsInfo.Certificate, dmsInfo.Mode, parameters);
                        break;

                    case DMSCommandType.removeCamera:
                        currentCommandRequests = this.GetDeleteCameraRequests(command.Id, parameters);
                        break;

                    // Sync targets the DMS itself, so it uses dmsInfo.Id rather than the command's
                    // id.
                    case DMSCommandType.SyncSignal:
                        currentCommandRequests = this.GetSyncSignalRequests(dmsInfo.Id, parameters);
                        break;

                    default:
                        currentCommandRequests = new List<HttpRequest>();
                        break;
                }
                httpRequestSequence.Add(currentCommandRequests);
            }
            return httpRequestSequence;
        }

        /// <summary>
        /// Always starts with the PUT that stores the camera as a thing, with the type from config
        /// and the URL and username as body JSON. The password is not part of that body. The login
        /// POST is appended second only when both certificate and mode are non-blank, so callers
        /// get one or two requests.
        /// </summary>
        public IEnumerable<HttpRequest> GetUpdateCameraRequests(string id, string cameraURL, string username, char[] password, string certificate, string mode, IDictionary<string, string> parameters)
        {
            IList<HttpRequest> httpRequestSequence = new List<HttpRequest>();
            NewThing thing = new NewThing(_dmsConfig.CameraType, cameraURL, username);
            // A null id is turned into an empty string before it is put into the URL template.
            var finalCameraId = id ?? "";
            var body = JsonConvert.SerializeObject(thing);
            httpRequestSequence.Add(BuildCreateThingRequest(finalCameraId, body, parameters));
            if (!string.IsNullOrWhiteSpace(certificate) && !string.IsNullOrWhiteSpace(mode))
            {
                httpRequestSequence.Add(BuildMessageToThingRequest(finalCameraId, _dmsConfig.LoginFeature, _dmsConfig.LoginMessageSubject, BuildMessageWithEncryptPassword(password, certificate, mode), parameters));
            }
            return httpRequestSequence;
        }

        public IEnumerable<HttpRequest> GetDeleteCameraRequests(string id, IDictionary<string, string> parameters)
        {
            List<HttpRequest> httpRequestSequence = new List<HttpRequest>();
            var finalCameraId = id ?? "";
            httpRequestSequence.Add(BuildDeleteThingRequest(finalCameraId, parameters));
            return httpRequestSequence;
        }

        public IEnumerable<HttpRequest> GetSyncSignalRequests(string dmsId, IDictionary<string, string> parameters)
        {
            List<HttpRequest> httpRequestSequence = new List<HttpRequest>();
            // The message body is an empty JSON object, serialized as "{}".
            JObject content = new JObject();
            httpRequestSequence.Add(BuildMessageToThingRequest(dmsId, _dmsConfig.SyncSignalFeature, _dmsConfig.SyncSignalMessageSubject, content.ToString(), parameters));
            return httpRequestSequence;
        }

        /// <summary>
        /// Takes no parameters: the query string comes from an empty dictionary and the GET carries
        /// a null body.
        /// </summary>
        public IEnumerable<HttpRequest> GetCertificateRequests()
        {
            List<HttpRequest> httpRequestSequence = new List<HttpRequest>();
            var endpointUrl = $"{_dmsConfig.FinalBaseUrl}{_dmsConfig.ApiUrlMessageCertificate}";
            httpRequestSequence.Add(new HttpRequest(Guid.NewGuid(), HttpRequestType.GET, endpointUrl, null, new Dictionary<string, string>()));
            return httpRequestSequence;
        }

        /// <summary>
        /// Retrieving all DMS based on parameters. Warning: This method is dependent on the wanted pagination of DMS
        /// </summary>
        /// <param name="parameters"> Can include filter and pagination parameters </param>
        public IEnumerable<HttpRequest> GetDMSThings(IDictionary<string, string> parameters)
        {
            List<HttpRequest> httpRequestSequence = new List<HttpRequest>();
            httpRequestSequence.Add(BuildGetThingsRequest(parameters));
            return httpRequestSequence;
        }

        /// <summary>
        /// Looks up the expected codes by the request's Name and returns the match flag together
        /// with the configured codes, so a caller can report them. A name with no entry gives
        /// (false, null). Example: configured codes {200, 204} and a response code of 201 give
        /// (false, {200, 204}).
        /// </summary>
        public (bool, IEnumerable<int>?) IsHttpCodeExpected(HttpResponse response)
        {
            if (_dmsConfig.HttpCodesExpected.TryGetValue(response.Request.Name, out IEnumerable<int> codes))
                return (codes.Contains(response.ResponseCode), codes);
            return (false, null);
        }

        public string GetDmsTimeout()
        {
            return _dmsConfig.RequestTimeout;
        }

        /// <summary>
        /// Each builder gives its request a fresh Guid and joins FinalBaseUrl directly to the
        /// template path with no separator added, so the slash between them must come from the
        /// config values.
        /// </summary>
        private HttpRequest BuildCreateThingRequest(string thingId, string body, IDictionary<string, string> parameters)
        {
            var url = _dmsConfig.ApiUrlThings.Replace("{thingId}", thingId);
            var endpointUrl = $"{_dmsConfig.FinalBaseUrl}{url}";
            return new HttpRequest(Guid.NewGuid(), HttpRequestType.PUT, endpointUrl, body, parameters);
        }
        private HttpRequest BuildDeleteThingRequest(string thingId, IDictionary<string, string> parameters)
        {
            var url = _dmsConfig.ApiUrlThings.Replace("{thingId}", thingId);
            var endpointUrl = $"{_dmsConfig.FinalBaseUrl}{url}";
            // DELETE sends an empty string body, whereas the GET requests here pass null.
            return new HttpRequest(Guid.NewGuid(), HttpRequestType.DELETE, endpointUrl, string.Empty, parameters);
        }
        private HttpRequest BuildGetThingsRequest(IDictionary<string, string> parameters)
        {
            var endpointUrl = $"{_dmsConfig.FinalBaseUrl}{_dmsConfig.ApiUrlSearchThings}";
            return new HttpRequest(Guid.NewGuid(), HttpRequestType.GET, endpointUrl, null, parameters);
        }
        private HttpRequest BuildMessageToThingRequest(string thingId, string featureId, string messageSubject, string message, IDictionary<string, string> parameters)
        {
            // Fills the three placeholders of the feature-message template; the values are
            // inserted as given, with no URL escaping.
            var url = _dmsConfig.ApiUrlMessageThingsFeatures.Replace("{thingId}", thingId).Replace("{featureId}", featureId).Replace("{messageSubject}", messageSubject);
            var endpointUrl = $"{_dmsConfig.FinalBaseUrl}{url}";
            return new HttpRequest(Guid.NewGuid(), HttpRequestType.POST, endpointUrl, message, parameters);
        }        
        /// <summary>
        /// Produces {"mode": &lt;mode&gt;, "password": &lt;Base64 RSA-OAEP ciphertext&gt;}. When
        /// certificate or mode is null, or mode names neither SHA-256 nor SHA-1, it produces
        /// {"password": ""} with no mode field.
        /// </summary>
        private string BuildMessageWithEncryptPassword(char[] password, string certificate, string mode)
        {
            JObject content = new JObject();
            if (certificate == null || certificate.Equals(null) || mode == null || mode.Equals(null))
            {
                content.Add("password", string.Empty);
                return content.ToString();
            }
                
            // The certificate string is converted to UTF-8 bytes and loaded as an X509
            // certificate. Only its RSA public key is used, so only the holder of the matching
            // private key can recover the password.
            var certificateInfo = new X509Certificate2(Encoding.UTF8.GetBytes(certificate));
            RSA publicKey = certificateInfo.GetRSAPublicKey();
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] encryptedPassword = null;
            // SHA-256 is tested first and matching is by substring. A mode string naming both
            // hashes therefore picks OAEP with SHA-256, and a mode such as "OAEP SHA-1" picks
            // SHA-1.
            if (mode.Contains("SHA-256"))
                encryptedPassword = publicKey.Encrypt(passwordBytes, RSAEncryptionPadding.OaepSHA256);
            else if (mode.Contains("SHA-1"))
                encryptedPassword = publicKey.Encrypt(passwordBytes, RSAEncryptionPadding.OaepSHA1);
            // Null here means the mode named no supported hash; the output then matches the
            // null-input case.
            if (encryptedPassword == null)
            {
                content.Add("password", string.Empty);
                return content.ToString();
            }
            // The mode is written unchanged alongside the Base64 ciphertext.
            content.Add("mode", mode);
            content.Add("password", Convert.ToBase64String(encryptedPassword));
            return content.ToString();
        }
    }
}
