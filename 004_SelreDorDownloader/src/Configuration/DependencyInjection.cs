/*
 * Adds HTTP client factory support and singleton client and selector registrations to a service
 * collection, and separately creates the DownloaderManager actor in the given system.
 */
using Microsoft.Extensions.DependencyInjection;
using SelreDor.Downloader.Client.Contract;
using SelreDor.Downloader.Actors.Services;
using Akka.Hosting;
using SelreDor.Downloader.Actors;
using Akka.Actor;

using Microsoft.Extensions.Configuration;
using SelreDor.Downloader.Actors.Commands;

namespace SelreDor.Downloader.Configuration;

public static class DependencyInjection
{
    public static IServiceCollection ConfigureDownloaderServices(this IServiceCollection services)
    {
        // Registers IHttpClientFactory, which HttpFileDownloader takes in its constructor.
        services.AddHttpClient();
        // As a singleton, every caller shares one facade and its single manager actor reference.
        services.AddSingleton<IDownloaderClient, AkkaDownloaderFacadeService>();
        services.AddSingleton<IDownloaderSelector, DownloaderSelector>();
        return services;
    }

    public static void ConfigureDownloaderActors(this IActorRegistry registry, ActorSystem system)
        => DownloaderManager.CreateActor(system, registry);
}
