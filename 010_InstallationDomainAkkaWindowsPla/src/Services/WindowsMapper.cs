/*
 * Answers software-inventory queries by asking the Windows platform actor for mapped software
 * info. Each returned entry becomes a ComponentDetails of name, version and publisher under the
 * same key. The constructor resolves the actor once and blocks until it is available. Each query
 * then blocks on an Ask with a three-second timeout.
 */
using Akka.Actor;
using Ixdalin.Foundation;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using static Akka.Actor.Futures;

namespace InstallationDomain.Akka.WindowsPlatform.Services
{
    public class WindowsMapper : IOperationSystemMapper
    {
        private readonly TimeSpan _timeoutAsk;
        private readonly ICanTell _infoPlatformActor;

        public WindowsMapper
        (
            global::Akka.Hosting.IRequiredActor<Platform> infoPlatformActor
        )
        { 
            _timeoutAsk = TimeSpan.FromSeconds(3);

            // Blocking here means constructing the mapper waits for the required actor reference
            // to resolve.
            _infoPlatformActor = infoPlatformActor.GetAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns true with an Ok dictionary, or false with the exception wrapped in an Error
        /// result. An Ask timeout, an error outcome from the actor and a duplicate key in
        /// ToDictionary are all caught there and returned rather than thrown.
        /// </summary>
        public bool TryGetSoftwareInfo(Guid correlationId, out Result<IDictionary<string, ComponentDetails>, Exception> value)
        {
            try
            {
                var message = new MapSoftwareInfo(correlationId);
                var response = _infoPlatformActor.Ask<MappedSoftwareInfo>(message, _timeoutAsk).GetAwaiter().GetResult();

                if (response.Outcome.IsError)
                {
                    // Rethrowing the actor's error sends it through the same catch as a timeout,
                    // so both reach the caller as an Error result.
                    throw response.Outcome.Error;
                }

                var summary = response.Outcome.Ok.ToDictionary(
                    kvp => kvp.Key,
                    kvp => new ComponentDetails(kvp.Value.Name, kvp.Value.Version, kvp.Value.Publisher));

                value = Result.Ok<IDictionary<string, ComponentDetails>>(summary);
            }
            catch (Exception exception)
            {
                value = Result.Error<IDictionary<string, ComponentDetails>>(exception);
                return false;
            }

            return true;
        }
    }
}
