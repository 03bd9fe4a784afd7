/*
 * Carries the outcome of a hardware-details lookup as a Result holding either the details or the
 * exception, with one constructor for each case.
 */
using System;
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record DipHardwareDetailsAvailable(Result<DipHardwareDetails, Exception> Details)
    {
        public DipHardwareDetailsAvailable(DipHardwareDetails details) : this(Result.Ok(details)) { }

        public DipHardwareDetailsAvailable(Exception error) : this(Result.Error<DipHardwareDetails>(error)) { }

    }
}
