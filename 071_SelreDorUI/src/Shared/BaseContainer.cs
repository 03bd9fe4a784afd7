/*
 * Base Blazor component that opens SignalR hub connections for the hubs a subclass names, and
 * closes them again on disposal. On initialization it asks the subclass for hub URLs. For each
 * known hub slot that is still empty, it builds a connection with automatic reconnect, a TimeSpan
 * JSON converter, default credentials and an HTTP/1.1 handler, lets the subclass attach listeners,
 * and then starts it. The connections live in a dictionary keyed by hub that subclasses read, and
 * both dispose paths set those slots back to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Converters;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Shared
{
    public abstract class BaseContainer : ComponentBase, IAsyncDisposable, IDisposable
    {
        /// <summary>
        /// Only these two hubs can get a connection: URLs for any other key are skipped, and a null
        /// value marks a slot that still needs one.
        /// </summary>
        protected IDictionary<Hubs, HubConnection> _hubConnections = new Dictionary<Hubs, HubConnection>()
        {
            { Hubs.CLOUD_CONNECTOR, null },
            { Hubs.SOFTWARE, null }
        };

        protected BaseContainer() : base()
        {
        }

        private bool _disposed;

        protected abstract IDictionary<Hubs, string> RegisterHubsURL();

        /// <summary>
        /// Called once after each connection is built and before it starts, so handlers are in
        /// place for the first messages; a slot built later in the same loop is still null at the
        /// earlier calls.
        /// </summary>
        protected abstract void RegisterListeners();

        protected override async Task OnInitializedAsync()
        {
            var hubsUrls = RegisterHubsURL();

            foreach (var hubsUrl in hubsUrls)
            {
                // A slot that already holds a connection is left as it is, so running this again
                // does not replace it.
                if (_hubConnections.TryGetValue(hubsUrl.Key, out HubConnection connection) && connection is null)
                {
                    // Manage SignalR connection
                    _hubConnections[hubsUrl.Key] = new HubConnectionBuilder()
                        .WithAutomaticReconnect()
                        .AddJsonProtocol(options =>
                        {
                            options.PayloadSerializerOptions.Converters.Add(new JsonTimeSpanConverter());
                        })
                        .WithUrl(hubsUrl.Value, options =>
                        {
                            options.UseDefaultCredentials = true;
                            options.HttpMessageHandlerFactory = handler => new HttpHandler((HttpClientHandler)handler);
                        })
                        .Build();

                    RegisterListeners();

                    try
                    {
                        await _hubConnections[hubsUrl.Key].StartAsync();
                    }
                    catch (Exception ex)
                    {
                        // A failed start is only written to the console; the loop goes on and the
                        // unstarted connection stays in its slot.
                        System.Console.WriteLine(ex);
                    }
                }
            }

            StateHasChanged();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore().ConfigureAwait(false);
            // The async path has already stopped and disposed the connections, so this call with
            // false only marks the component as disposed.
            Dispose(disposing: false);
            GC.SuppressFinalize(this);

        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _hubConnections.Keys.ForEach(key =>
                {
                    (_hubConnections[key] as IDisposable)?.Dispose();
                    _hubConnections[key] = null;
                });
            }

            _disposed = true;
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            foreach (var hubConnection in _hubConnections.Where(x => x.Value is not null))
            {
                await _hubConnections[hubConnection.Key].StopAsync();
                await _hubConnections[hubConnection.Key].DisposeAsync();

                _hubConnections[hubConnection.Key] = null;
            }
        }

        private class HttpHandler : DelegatingHandler
        {
            public HttpHandler(HttpMessageHandler handler) : base(handler)
            {
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                // Every request sent through this handler is forced to HTTP/1.1, whatever version
                // the caller set.
                request.Version = HttpVersion.Version11;
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
