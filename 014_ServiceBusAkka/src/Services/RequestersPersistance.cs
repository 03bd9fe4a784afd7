using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using Akka.Actor;
using Ixdalin.Foundation;
using EnumerableExtensions = Ixdalin.Foundation.Collections.Generic.EnumerableExtensions;

using Newtonsoft.Json;

using Serilog;
using ServiceBus.Akka.DTO;
using ServiceBus.Akka.DTO.Interface;

namespace ServiceBus.Akka.Services
{
    /// <summary>
    /// Service class implementing IRequestersPersistance infrstructure interface for persisting previously registered requestors
    /// </summary>
    public class RequestersPersistance : IRequestersPersistance
    {
        /// <summary>
        /// Key under the local machine hive; SetValue creates it when absent, and writing needs
        /// rights to change that hive.
        /// </summary>
        private const string SELREDOR_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
        private const string REQUESTERS_PERSISTENCE_KEY = @"RequestersRegistered";

        /// <summary>
        /// This infrastructure service is reading as Json the requestors registry from windows-registry
        /// </summary>
        /// <param name="Context"></param>
        /// <returns></returns>
        [SupportedOSPlatform("windows")]
        public IDictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation package)> GetRequestersPersisted(IUntypedActorContext Context)
        {            
            //Read persisted data from windows-registry
            object persistedRequesters = Microsoft.Win32.Registry.GetValue(
                SELREDOR_PATH, 
                REQUESTERS_PERSISTENCE_KEY, 
                string.Empty);
            // GetValue gives null when the key is missing and the string.Empty default when only
            // the value is missing; both give an empty dictionary.
            Dictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation package)> 
                requesters = 
                    new Dictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation package)>();

            //Nothing is registered
            if (persistedRequesters == null)
                return requesters;

            //No items stored in persistent store
            if (string.IsNullOrWhiteSpace(persistedRequesters.ToString()))
                return requesters;

            //Json-value en-bloc deserialization to in-memory data
            try
            {
                // Malformed JSON or any other failure here drops the whole register, not just one
                // entry, and the partly filled dictionary is not returned.
                EnumerableExtensions.ForEach(
                    JsonConvert.DeserializeObject<IDictionary<Guid, (string actorFactoryPath, string actorPath, PackageRepresentation package)>>(persistedRequesters.ToString()),
                    kvp =>
                    {                        
                        // A stored sender cannot be restored, so it is rebuilt as a selection from
                        // the saved path; messages to an actor no longer there become dead
                        // letters.
                        ICanTell canTellFromActorPath =  Context.ActorSelection(kvp.Value.actorPath);
                        PackageRepresentation? package = null;

                        //Keep the package only when it carries a name
                        if (kvp.Value.package != null && !string.IsNullOrWhiteSpace(kvp.Value.package.Name))
                        {
                            package = kvp.Value.package;
                        }

                        // Entries without a named package are still kept, with a null package, so
                        // readers of the package must allow null.
                        requesters.Add(kvp.Key, (canTellFromActorPath, kvp.Value.actorPath, package!));
                    });
                
            }
            catch (Exception)
            {
                //Dead end strategy: consider no registered requesters
                return new Dictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation package)>();
            }

            return requesters;
        }

        /// <summary>
        /// This infrastructure service is storing as Json the requestors registry in windows-registry
        /// </summary>
        /// <param name="requesters"></param>
        [SupportedOSPlatform("windows")]
        public void PersistRequesters(
            IDictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation package)> requesters)
        {
            // Json.NET writes tuple items as Item1 to Item3 without their names, so reading
            // matches by position and both tuples must keep this order.
            Dictionary<Guid, (string actorFactoryPath, string actorPath, IPackageRepresentation package)>
                actorPath = new Dictionary<Guid, (string actorFactoryPath, string actorPath, IPackageRepresentation package)>();

            EnumerableExtensions.ForEach(requesters, kvp =>
            {
                // The first item holds the requester's ToString text; reading ignores it and
                // rebuilds the requester from the actor path.
                actorPath.Add(kvp.Key, (kvp.Value.requester.ToString(), kvp.Value.actorPath, kvp.Value.package));
            });
                        
            //Serialize dictionary to Json string
            string serializedRequesters = JsonConvert.SerializeObject(actorPath, Newtonsoft.Json.Formatting.Indented);

            //Persist new in-memory registry
            Microsoft.Win32.Registry.SetValue(
                SELREDOR_PATH, 
                REQUESTERS_PERSISTENCE_KEY, 
                serializedRequesters);
        }

    }
}
