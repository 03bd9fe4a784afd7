/*
 * Composes the whole web host: ConfigureServices registers authentication, authorization, Razor
 * Pages, Blazor Server, SignalR, the UI feature modules, an Akka.NET actor system and platform
 * services, and Configure builds the HTTP pipeline. The runtime calls ConfigureServices before
 * Configure, so every service the pipeline uses must already be registered. The modules read their
 * settings from the IConfiguration held in ConfigForMain. The actor system runs as a single-node
 * cluster on localhost. The pipeline ends at the Blazor hub, two SignalR hubs, a fallback host
 * page and further mapped endpoints.
 */
namespace SelreDor.UI;

using System;
using global::Akka.Actor;
using global::Akka.Cluster.Hosting;
using global::Akka.DependencyInjection;
using global::Akka.Event;
using global::Akka.Hosting;
using global::Akka.Remote.Hosting;
using global::Akka.Serialization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Cors.Infrastructure;
using SelreDor.UI.Configuration;
using SelreDor.UI.Akka.Configurations;
using SelreDor.Downloader.Configuration;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using global::Akka.Logger.Serilog;
using SelreDor.UI.Akka.WindowsPlatform.Configurations;
using Ixdalin.SelreDor.SDK.Configurations;
using SelreDor.UI.Akka.SDK.Configurations;
using Ixdalin.Http.Akka.Configurations;
using SelreDor.UI.Akka.CloudConnector.Configurations;
using SelreDor.UI.Akka.RemotePortal.Configurations;
using SelreDor.UI.Components.Configurations;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.About.DependencyInjection;
using SelreDor.UI.NetworkSettings.DependencyInjection;
using SelreDor.UI.TimeSettings.DependencyInjection;
using SelreDor.UI.SignalR;
using SelreDor.UI.SignalR.Software;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.Pages.Index.Services.Platforms.Windows;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
[SupportedOSPlatform("windows5.1.2600")]
public class Startup
{
    public Startup(IConfiguration configuration)
    {
        ConfigForMain = configuration;
    }

    public IConfiguration ConfigForMain { get; }

    // This method gets called by the runtime. Use this method to add services to the container.
    public void ConfigureServices(IServiceCollection services)
    {
        services.AddAuthenticationServices();
        services.AddAuthorization();
        
        services.AddWebServerServices(ConfigForMain);

        services.AddRazorPages();
        services.AddServerSideBlazor();

        services.AddSignalRServices();
        
        services.AddSelreDorUIComponents(ConfigForMain);
        services.ConfigureNetworkDrivesModule(ConfigForMain);
        services.ConfigureAboutModule(ConfigForMain);
        services.ConfigureNetworkSettingsModule(ConfigForMain);
        services.ConfigureTimeSettingsModule(ConfigForMain);

        services.AddAkka("SystemManagementUI", (builder, provider) =>
        {
            // Binding Hyperion to typeof(object) makes it the serializer for any message type that
            // has no more specific binding.
            builder.WithCustomSerializer("hyperion", new[] { typeof(object) }, actorSystem => new HyperionSerializer(actorSystem));
            builder.ConfigureLoggers(setup =>
                    {
                        // Clearing first leaves Serilog as the only Akka logger, so actor log
                        // events go through Serilog alone.
                        setup.ClearLoggers();
                        setup.LogLevel = LogLevel.InfoLevel;

                        // Akka emits these receive, lifecycle and event-stream traces at debug
                        // level. With LogLevel at InfoLevel they stay silent until the level is
                        // lowered.
                        setup.DebugOptions = new DebugOptions
                        {
                            Receive = true,
                            AutoReceive = true,
                            LifeCycle = true,
                            EventStream = true,
                            Unhandled = true
                        };

                        setup.AddLogger<SerilogLogger>();
                    })
                    .WithActors((system, registry, resolver) =>
                    {
                        // Each call adds one module's actors to the registry. The downloader
                        // registration is the only one that takes no resolver.
                        SelreDor.UI.Akka.Configurations.ServiceCollection.RegisterUiAkkaActors(registry, system, resolver);
                        Ixdalin.Http.Akka.Configurations.ActorRegistry.ConfigureActorRegistryHttpAkka(registry, system, resolver, true);
                        SelreDor.UI.Akka.WindowsPlatform.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaWindowsPlatform(registry, system, resolver);
                        SelreDor.UI.Akka.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaSDK(registry, system, resolver);
                        SelreDor.UI.Akka.CloudConnector.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaCloudConnector(registry, system, resolver);
                        SelreDor.UI.Akka.RemotePortal.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaRemotePortal(registry, system, resolver);
                        SelreDor.UI.NetworkFolders.DependencyInjection.AkkaRegistry.ConfigureNetworkDrivesAkkaRegistry(registry, system, resolver);
                        Downloader.Configuration.DependencyInjection.ConfigureDownloaderActors(registry, system);
                    })
                    .WithClustering(new ClusterOptions()
                    {
                        SeedNodes = new [] { "akka.tcp://SystemManagementUI@localhost:5377" }
                    })
                    .WithRemoting(hostname: "localhost", port: 5377);
        });

        // Elsewhere the Windows host's stand-ins (stubs/: registry, WMI, Windows programs) answer these services.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // These are registered only on Windows or Linux; on any other OS the interfaces have
            // no registration and resolving them fails. The lifetimes differ: the EULA service is
            // one per app, close-app is new per resolve, and system setup is one per scope, which
            // is one per circuit in Blazor Server.
            services.AddSingleton<SelreDor.UI.Pages.Index.Services.IEulaAcceptanceService, RegistryEulaAcceptanceService>();
            services.AddTransient<Pages.Index.Services.ICloseAppService, Pages.Index.Services.Platforms.Windows.CloseEdgeService>();
            services.AddScoped<SelreDor.UI.Pages.SystemSetup.Services.ISystemSetupService, SelreDor.UI.Pages.SystemSetup.Services.Platforms.Windows.RegistrySystemSetupService>();
            services.ConfigureServiceCollectionSelreDorUIAkkaWindowsPlatform();
        }
        
        services.ConfigureServiceCollectionSelreDorUIAkkaSDK(ConfigForMain);
        services.ConfigureServiceCollectionHttpAkka();
        services.ConfigureServiceCollectionSelreDorUIAkkaCloudConnectorAkka(ConfigForMain);
        services.ConfigureServiceCollectionSelreDorUIAkkaRemotePortal(ConfigForMain);
        services.ConfigureServiceCollectionSelreDorUIAkka(ConfigForMain);
        Downloader.Configuration.DependencyInjection.ConfigureDownloaderServices(services);

        // Binds the section named by NotificationOptions.Options so consumers can take
        // IOptions<NotificationOptions>.
        services.Configure<NotificationOptions>(ConfigForMain.GetSection(NotificationOptions.Options));
        
        services.AddCors(options =>
        {
            // This named policy applies only where an endpoint or UseCors call names it. UseCors()
            // without a name uses the default policy instead.
            options.AddPolicy("AllowAll", builder =>
            {
                builder.AllowAnyOrigin()
                        .AllowAnyMethod()
                        .AllowAnyHeader();
            });
        });

        services.Configure<CookiePolicyOptions>(options =>
        {
            // Cookies handled by the cookie-policy middleware are forced HttpOnly and Secure, so
            // scripts cannot read them and browsers send them only over HTTPS.
            options.HttpOnly = Microsoft.AspNetCore.CookiePolicy.HttpOnlyPolicy.Always;
            options.Secure = CookieSecurePolicy.Always;
        });
    }

    // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        // Localization runs first so the culture is set before any later middleware or page
        // renders.
        app.UseLocalization();
        app.UseCookiePolicy();

        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }
        else
        {
            // Outside development, an unhandled exception re-executes the request at /Error, and
            // HSTS tells browsers to use only HTTPS for this host.
            app.UseExceptionHandler("/Error");
            // Add HSTS middleware
            app.UseHsts();
        }

        app.UseHttpsRedirection();
        // Static files are served before routing and authorization and end the request there, so
        // the fallback policy does not block them.
        app.UseStaticFiles();
        
        // UseCors, UseAuthentication and UseAuthorization must stay between UseRouting and
        // UseEndpoints so they see the selected endpoint's metadata, such as a policy or
        // DisableCors.
        app.UseRouting();
        app.UseCors();
        app.UseAuthentication();
        app.UseAuthorization();

        // Headers are appended before calling next so they are set before the response starts.
        // Responses ended earlier, such as static files, redirects or authorization challenges, do
        // not get them.
        app.Use(async (context, next) => {
            context.Response.Headers.Append("X-Frame-Options", "DENY");
            context.Response.Headers.Append("X-Content-Type-Options", "nosniff");
            await next.Invoke();
        });

        app.UseEndpoints(endpoints =>
        {
            // CORS is switched off for the Blazor circuit hub, so no CORS policy applies to it.
            endpoints.MapBlazorHub().WithMetadata(new Microsoft.AspNetCore.Cors.DisableCorsAttribute());
            
            // The fallback route has the lowest priority, so any path not matched by the hubs or
            // other endpoints renders the _Host page.
            endpoints.MapFallbackToPage("/_Host");
            endpoints.MapHub<SoftwareHub>(Hubs.SOFTWARE.URL);
            endpoints.MapHub<CloudConnectorHub>(Hubs.CLOUD_CONNECTOR.URL);
            endpoints.MapEndpoints();
        });
    }
}
