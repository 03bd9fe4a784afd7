/*
 * Supplies the device's model code, taken from the hardware SKU, by asking the hardware mapper
 * actor and caching the first good answer. Every failure is returned as an error Result rather
 * than thrown. Since the class is registered as a singleton, the cache lasts for the service's
 * lifetime.
 */
using Akka.Actor;
using Akka.Hosting;

using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Hardware.Actors;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;

namespace SelreDor.UI.Akka.SDK.Services;

internal sealed class DIPModelMapper
    : IDIPModelMapper
{
    private readonly TimeSpan        _timeout;
    private readonly ActorRegistry   _actorRegistry;
    /// <summary>
    /// Stays null until a lookup succeeds, and a failed lookup leaves no usable value, so the next
    /// call asks again.
    /// </summary>
    private          string?         _modelName;

    public DIPModelMapper(
        ActorRegistry actorRegistry)
    {
        _timeout       = TimeSpan.FromSeconds(20);
        _actorRegistry = actorRegistry;
    }

    public bool TryGetDIPModel(
        out Result<string, Exception> value)
    {
        try
        {
            // The registry lookup happens before the cache check, so a missing registration gives
            // an error result even when a name is cached.
            var hardwareInfoMapper = _actorRegistry.Get<DeviceHardwareMapper>();
            if (!string.IsNullOrWhiteSpace(_modelName))
            {
                value = Result.Ok(_modelName);
            }
            else
            {
                var expectMessage    = new MapDeviceHardware(Guid.NewGuid(), _timeout);
                // Blocks the caller until the reply arrives or the 20-second timeout expires; a
                // timeout surfaces as an exception caught below.
                var expectedResponse = hardwareInfoMapper.Ask<MappedDeviceHardware>(expectMessage, _timeout).GetAwaiter().GetResult();
                if (!expectedResponse.Outcome.IsOk)
                {
                    throw expectedResponse.Outcome.Error!;
                }

                // Remove(6) keeps the first six characters, so a SKU of ABCDEFGH gives ABCDEF. A
                // SKU shorter than six characters throws, and a null SKU leaves the name null;
                // both end in an error result.
                _modelName = expectedResponse.Outcome.Ok.SystemSKU?.Remove(6);
                if (string.IsNullOrWhiteSpace(_modelName))
                {
                    throw new ReturnValueNullException("Dip model is null or empty");
                }

                value = Result.Ok(_modelName);
            }
        }
        catch (Exception e)
        {
            value = Result.Error<string>(e);
        }

        return value.IsOk;
    }
}
