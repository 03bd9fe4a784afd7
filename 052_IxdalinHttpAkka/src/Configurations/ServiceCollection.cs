using Akka.Actor;
using Ixdalin.Http.Akka.Services.Contract;
using Ixdalin.Http.Akka.Services;

namespace Ixdalin.Http.Akka.Configurations
{
    using Microsoft.Extensions.DependencyInjection;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;

    /// <summary>
    /// A ServiceCollection extension class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        /// <summary>
        /// Add the package dependecies to ServiceCollection.
        /// </summary>
        /// <param name="services">Instance of <see cref="IServiceCollection"/>.</param>
        /// <returns>The same instance of <see cref="IServiceCollection"/>.</returns>
        public static IServiceCollection ConfigureServiceCollectionHttpAkka(this IServiceCollection services)
        {
            //We create an HttpClient 'unnamed'
            services.AddHttpClient(string.Empty)
                    .ConfigurePrimaryHttpMessageHandler(_ => new System.Net.Http.HttpClientHandler());
            // Both registrations are singletons, so every actor shares one factory and one
            // service. CreateClient() with no name returns the unnamed client registered above.
            services.AddSingleton(typeof(IHttpActorFactory), typeof(HttpActorFactory));
            services.AddSingleton(typeof(IHttpService), typeof(HttpService));

            return services;
        }
    }
}
