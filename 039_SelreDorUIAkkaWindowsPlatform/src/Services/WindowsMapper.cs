/*
 * Supplies Windows-specific answers for the network settings features: fixed OS name aliases,
 * Ethernet adapter details fetched from the platform actor, and an HTTP probe for internet access.
 * The adapter query blocks on an Akka Ask with a ten-second timeout and turns every failure into
 * an error Result instead of throwing. Both probe methods send one request to the configured URL
 * with the configured HTTP method and cancel it after three seconds.
 */
using Akka.Actor;
using Akka.Hosting;
using Ixdalin.Foundation;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using System.Net.NetworkInformation;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

internal sealed class WindowsMapper : IOperationSystemMapper
{
    private readonly IRequiredActor<Platform> _platformActor;

    private readonly IOptions<NetworkSettingsOptions> _networkSettingsOptions;

    private readonly TimeSpan _timeoutAsk;

    /// <summary>
    /// Static, so every instance sends its probes through one shared client.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    private readonly HttpMethod _httpMethod;

    private const string IPMI_INTERFACE_NAME = "NDIS";

    public WindowsMapper(
        IRequiredActor<Platform> infoPlatformActor,
        IOptions<NetworkSettingsOptions> networkSettingsOptions)
    {
        _platformActor = infoPlatformActor;
        _networkSettingsOptions = networkSettingsOptions;
        _timeoutAsk = TimeSpan.FromSeconds(10);
        // The HTTP method is read from the options once, when the mapper is constructed.
        _httpMethod = new HttpMethod(_networkSettingsOptions.Value.DefaultInternetScanHttpMethod);
    }

    /// <summary>
    /// A new array is built on each read, so a caller changing it does not affect later reads.
    /// </summary>
    public string[] OperativeSystem => new string[] { "Microsoft Windows", "Windows", "Win" };

    public bool TryGetNetworkInterfacesInfo(Guid correlationId, out Result<IDictionary<string, NetworkInterfaceDetails>, Exception> value)
    {
        try
        {
            var request = new MapNetworkInterfacesInfo(correlationId);

            // Blocks the calling thread until the actor replies or the ten-second timeout ends the
            // Ask with an exception, which the catch turns into an error result.
            var message = _platformActor!
                .ActorRef
                .Ask<MappedNetworkInterfacesInfo>(request, _timeoutAsk)
                .GetAwaiter()
                .GetResult();

            // An error outcome is rethrown so it takes the same catch path as timeouts and other
            // failures.
            if (message.Outcome.IsError)
            {
                throw message.Outcome.Error;
            }

            // Keeps only Ethernet adapters whose description does not contain the
            // IPMI_INTERFACE_NAME text, under the same keys as in the actor's reply.
            var result = message.Outcome.Ok
                    .Where(kvp =>
                        kvp.Value.Type.Equals(NetworkInterfaceType.Ethernet) &&
                        !kvp.Value.Description.Contains(IPMI_INTERFACE_NAME))
                    .ToDictionary(
                        kvp => kvp.Key,
                        kvp => new NetworkInterfaceDetails(
                            kvp.Value.Name,
                            kvp.Value.IPv6,
                            kvp.Value.IPv4,
                            kvp.Value.MAC,
                            kvp.Value.Description,
                            kvp.Value.Status));

            value = Result.Ok<IDictionary<string, NetworkInterfaceDetails>>(result);
            return true;
        }
        catch (Exception okex)
        {
            value = Result.Error<IDictionary<string, NetworkInterfaceDetails>>(okex);
            return false;
        }
    }

    public bool VerifyInternetConnection()
    {
        try
        {
            // After 3000 ms the send is cancelled; that exception, like DNS or socket failures,
            // ends in the catch and reports no connection.
            using var cts = new CancellationTokenSource(3000);

            var result = _httpClient.SendAsync(new HttpRequestMessage(_httpMethod, _networkSettingsOptions.Value.DefaultInternetScanUrl), cts.Token).GetAwaiter().GetResult();

            // A reply outside the 2xx range, such as 404, also counts as not connected.
            return result.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    public async Task<bool> VerifyInternetConnectionAsync()
    {
        try
        {
            using var cts = new CancellationTokenSource(3000);

            var result = await _httpClient.SendAsync(new HttpRequestMessage(_httpMethod, _networkSettingsOptions.Value.DefaultInternetScanUrl), cts.Token);

            return result.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }
}
