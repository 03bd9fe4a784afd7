/*
 * Registers the HTTP client, the actor factory and the HTTP service with dependency injection so
 * that actors can resolve them.
 */
using Ixdalin.Http.Akka.Services;
using Ixdalin.Http.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Net.Security;

namespace Ixdalin.Http.Akka.Configurations
{
    public static class ServiceConfiguration
    {
        public static void AddHttpAkkaServices(this IServiceCollection services)
        {
            // The unnamed default client gets a handler whose certificate callback accepts a
            // server certificate only when the platform reports no SSL policy errors.
            services
                .AddHttpClient(string.Empty)
                .ConfigurePrimaryHttpMessageHandler(_ =>
                    new HttpClientHandler
                    {
                        ServerCertificateCustomValidationCallback =
                            (
                                sender, cert, chain, sslPolicyErrors
                            ) => { return sslPolicyErrors == SslPolicyErrors.None; }
                    });

            // As singletons, one factory and one service instance are shared by every actor that
            // resolves them.
            services.AddSingleton(typeof(IHttpActorFactory), typeof(HttpActorFactory));
            services.AddSingleton(typeof(IHttpService), typeof(HttpService));
        }
    }
}
