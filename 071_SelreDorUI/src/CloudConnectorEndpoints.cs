/*
 * Maps three HTTP callbacks that turn status reports from a cloud connector into messages for the
 * CloudConnectorManager actor. Each handler reads the whole request body, decodes it as text and
 * chooses a status by searching for fixed JSON fragments, ignoring case. It then tells the actor
 * an event carrying a new Guid and replies 200 OK. The loopback filter runs before each handler,
 * so a refused request never reaches the actor.
 */
namespace SelreDor.UI;

using global::Akka.Actor;
using global::Akka.Hosting;
using Ixdalin.CloudConnector.Akka.Actors;
using Ixdalin.CloudConnector.Akka.Features.Connection;
using Ixdalin.CloudConnector.Akka.Features.Register;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

public static class CloudConnectorEndpoints
{
    /// <summary>
    /// Extension method for the app's route builder; the endpoints allow anonymous access, so the
    /// loopback filter is their only gate.
    /// </summary>
    public static void MapEndpoints(this IEndpointRouteBuilder endpoint)
    {
        endpoint.MapPost("/api/certificate/create/status/{id}", async (HttpContext context, IRequiredActor<CloudConnectorManager> actor) => 
        {
            var body = await ConvertStreamToByteArrayAsync(context.Request.Body);
            var response = System.Text.Encoding.Default.GetString(body);

            // The status stays UNKNOWN unless the success fragment is found; for example, a body
            // of {"status":"failed"} still sends an UNKNOWN event.
            var status = CertificateStatus.UNKNOWN;

            if (response.Contains("\"status\":\"success\"",
                                  StringComparison.OrdinalIgnoreCase))
            {
                status = CertificateStatus.CREATED;
            }
            
            // Tell does not wait for the actor, so OK is returned whether or not the actor has
            // handled the event yet.
            actor.ActorRef.Tell(new DeviceCertificateCreated(Guid.NewGuid(), status));
            return Results.Ok();
        }).AllowAnonymous().AddEndpointFilter(FromThisMachineOnly);

        endpoint.MapPut("/api/connection/status", async (HttpContext context, IRequiredActor<CloudConnectorManager> actor) => 
        {
            var body = await ConvertStreamToByteArrayAsync(context.Request.Body);
            var response = System.Text.Encoding.Default.GetString(body);

            // A body with neither fragment, including an empty one, still produces an UNKNOWN
            // event.
            var status = ConnectionStatus.UNKNOWN;

            if (response.Contains("\"connected\":true",
                                  StringComparison.OrdinalIgnoreCase))
            {
                status = ConnectionStatus.ONLINE;
            }
            
            // This check runs after the true check, so a body containing both fragments ends as
            // OFFLINE.
            if (response.Contains("\"connected\":false",
                                  StringComparison.OrdinalIgnoreCase))
            {
                status = ConnectionStatus.OFFLINE;
            }
            
            actor.ActorRef.Tell(new ConnectionStatusUpdated(Guid.NewGuid(), status));
            return Results.Ok();
        }).AllowAnonymous().AddEndpointFilter(FromThisMachineOnly);
        
        endpoint.MapPut("/api/provisioning/status", async (HttpContext context, IRequiredActor<CloudConnectorManager> actor) => 
        {
            var body = await ConvertStreamToByteArrayAsync(context.Request.Body);
            var response = System.Text.Encoding.Default.GetString(body);

            var status = RegistrationStatus.UNKNOWN;

            if (response.Contains("\"provisioned\":true",
                                  StringComparison.OrdinalIgnoreCase))
            {
                status = RegistrationStatus.REGISTERED;
            }
            
            // As with the connection handler, the false check comes last and wins when both
            // fragments appear.
            if (response.Contains("\"provisioned\":false",
                                  StringComparison.OrdinalIgnoreCase))
            {
                status = RegistrationStatus.NOT_REGISTERED;
            }
            
            actor.ActorRef.Tell(new RegistrationStatusUpdated(Guid.NewGuid(), status));
            return Results.Ok();
        }).AllowAnonymous().AddEndpointFilter(FromThisMachineOnly);
    }

    /// <summary>
    /// The callbacks come from the cloud connector on this machine (the callback URLs name localhost), so a
    /// request from another address is refused before it can change a status.
    /// </summary>
    private static async ValueTask<object?> FromThisMachineOnly(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
        => context.HttpContext.Connection.RemoteIpAddress is { } address && IPAddress.IsLoopback(address)
            ? await next(context)
            : Results.StatusCode(StatusCodes.Status403Forbidden);

    /// <summary>
    /// Buffers the entire body in memory before decoding; an empty body gives an empty array and
    /// therefore an empty string.
    /// </summary>
    private static async Task<byte[]> ConvertStreamToByteArrayAsync(Stream body)
    {
        using var ms = new MemoryStream();
        await body.CopyToAsync(ms);
        return ms.ToArray();
    }
}
