/*
 * Topic names used by the cluster actor's pub-sub subscriptions and publications. The command
 * strings also choose which worker type handles a message.
 */
namespace Ixdalin.Http.Akka.Configurations
{
    public struct HttpAkka
    {
        public struct Topics
        {
            public struct Commands
            {
                public const string HttpRequest = "HttpRequest";
                public const string HttpRequestSequence = "HttpRequestSequence";
            }

            public struct Events
            {
                public const string HttpRequestExecuted = "HttpRequestExecuted";
                public const string HttpRequestSequenceExecuted = "HttpRequestSequenceExecuted";
            }
        }
    }
}
