/*
 * Reads one manifest value for a component by asking the actor at /user/ComponentInfo and blocking
 * until it replies. The reply is a Result holding a dictionary of the requested keys. An error or
 * an absent key is logged at info level and produces an empty Opt, and the caller receives that
 * Opt's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Services.Contract;
using SharedDomain;
using SharedDomain.Messages.Queries;

namespace InstallationDomain.Akka.Services
{
    public class ManifestService : IManifestService
    {
        /// <summary>
        /// Resolved from the first context passed in and reused for every later call on this
        /// instance.
        /// </summary>
        private ActorSelection? _infoActor = null;

        public string GetManifestValue(string componentName, string key, IUntypedActorContext context)
        {
            var logging = new Logging("ManifestService", context.GetLogger<SerilogLoggingAdapter>());

            var result = GetComponentInfo(componentName, new List<string>() { key }, context);
            // An error is only logged; the same result still goes to GetManifestKeyValue, which
            // turns it into no value.
            if (result.IsError)
            {
                logging.Info(componentName + " - " + result.Error);
            }

            var value = GetManifestKeyValue(result, key);
            if (value.IsNone)
            {
                logging.Info($"{componentName} - Application key does not exist: {key}");
            }

            return value.ValueOrDefault();
        }

        private Result<ReadOnlyDictionary<string, object?>, Exception> GetComponentInfo(string componentName, IEnumerable<string> keys, IUntypedActorContext context)
        {
            _infoActor ??= context.System.ActorSelection($"akka://{context.System.Name}/user/ComponentInfo");

            // GetAwaiter().GetResult() blocks the calling thread until the reply arrives or the
            // Ask fails.
            return _infoActor.Ask<Result<ReadOnlyDictionary<string, object?>, Exception>>(new GetComponentInfo(componentName, keys), new Timeout()).GetAwaiter().GetResult();
        }

        private static Opt<string> GetManifestKeyValue(Result<ReadOnlyDictionary<string, object?>, Exception> result, string key)
        {
            if (result.IsError)
            {
                return Opt.None<string>();
            }

            if (!result.Ok.TryGetValue(key, out var info))
            {
                return Opt.None<string>();
            }

            // A string is returned as it is, and a string array gives its first element, so
            // ["1.2", "1.3"] yields "1.2". An empty array or any other type gives no value.
            return info switch
            {
                string value => value,
                string[] values => values.Length == 0 ? Opt.None<string>() : Opt.Some(values.First()),

                _ => Opt.None<string>()
            };
        }
    }
}
