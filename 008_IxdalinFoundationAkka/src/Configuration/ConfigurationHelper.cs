/*
 * Builds Akka HOCON configurations for tests: one for a cluster node on localhost, one with only
 * TestKit settings. Both interpolate the caller's wait and timeout values, in milliseconds, into
 * the text and parse it with ConfigurationFactory. Doubled braces and doubled quotes are escapes
 * of the verbatim interpolated string.
 */
using Akka.Configuration;

namespace Ixdalin.Foundation.Akka.Configuration
{
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Port 0 lets the transport pick a free port. The seed node is fixed at localhost:8081
        /// under the given system name, so a node listening on 8081 is needed for the cluster to
        /// form.
        /// </summary>
        public static global::Akka.Configuration.Config CreateClusterConfig(string actorSystem, int port = 0, int exceptMsgWaitMS = 3000, int defaultTimeoutMS = 5000)
        {
            // TestEventListener lets EventFilter intercept log events; exceptMsgWaitMS=3000
            // becomes single-expect-default = 3000ms.
            return global::Akka.Configuration.ConfigurationFactory.ParseString(
            $@"akka {{
                actor.provider = cluster
                remote {{
                    dot-netty.tcp {{
                        port = {port}
                        hostname = localhost
                    }}
                }}
                cluster {{
                    seed-nodes = [""akka.tcp://{actorSystem}@localhost:8081""]
                }}
                loggers = [""Akka.TestKit.TestEventListener, Akka.TestKit""]
                test {{
                    # factor by which to scale timeouts during tests, e.g. to account for shared
                    timefactor =  1.0

                    # duration of EventFilter.intercept waits after the block is finished until
                    filter-leeway = 3s

                    # duration to wait in expectMsg and friends outside of within() block
                    single-expect-default = {exceptMsgWaitMS}ms 

                    # The timeout that is added as an implicit by DefaultTimeout trait 
                    default-timeout = {defaultTimeoutMS}ms

                    calling-thread-dispatcher {{
                        type = ""Akka.TestKit.CallingThreadDispatcherConfigurator, Akka.TestKit""
                        throughput = 2147483647
                    }}
                    test-actor.dispatcher {{
                        type = ""Akka.TestKit.CallingThreadDispatcherConfigurator, Akka.TestKit""
                        throughput = 2147483647
                    }}
                }}
            }}");
        }

        /// <summary>
        /// Emits the same TestKit block without remoting or cluster settings, for tests in a single
        /// local actor system.
        /// </summary>
        public static global::Akka.Configuration.Config CreateTestConfig(int exceptMsgWaitMS = 3000, int defaultTimeoutMS = 5000)
        {
            // Both dispatchers run actors on the calling thread with throughput set to
            // int.MaxValue, so messages are handled synchronously; CreateTestConfig(1000, 2000)
            // yields 1000ms and 2000ms.
            return global::Akka.Configuration.ConfigurationFactory.ParseString(
            $@"akka {{
                loggers = [""Akka.TestKit.TestEventListener, Akka.TestKit""]
                test {{
                    # factor by which to scale timeouts during tests, e.g. to account for shared
                    timefactor =  1.0

                    # duration of EventFilter.intercept waits after the block is finished until
                    filter-leeway = 3s

                    # duration to wait in expectMsg and friends outside of within() block
                    single-expect-default = {exceptMsgWaitMS}ms 

                    # The timeout that is added as an implicit by DefaultTimeout trait 
                    default-timeout = {defaultTimeoutMS}ms

                    calling-thread-dispatcher {{
                        type = ""Akka.TestKit.CallingThreadDispatcherConfigurator, Akka.TestKit""
                        throughput = 2147483647
                    }}
                    test-actor.dispatcher {{
                        type = ""Akka.TestKit.CallingThreadDispatcherConfigurator, Akka.TestKit""
                        throughput = 2147483647
                    }}
                }}
            }}");
        }
    }
}
