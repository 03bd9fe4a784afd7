/*
 * Groups constant string keys for company fields through nested structs.
 */
namespace Ixdalin.RemotePortal.Akka.Http
{
    public struct RemotePortalHttp
    {
        public struct Key
        {
            public struct Company
            {
                /// <summary>
                /// The structs hold no instance data; only these constants.
                /// </summary>
                public const string RemoteId = "remoteId";
                public const string Role = "role";
                public const string Name = "name";
                public const string Verified = "verified";
            }
        }
    }
}
