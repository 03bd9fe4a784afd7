using Akka.Actor;
using ConfigurationProvider.Akka.Actors;
using ConfigurationProvider.Akka.DMS.Actors;
using ConfigurationProvider.Akka.DMS.Services;
using ConfigurationProvider.Akka.GARTEVO.Actors;
using ConfigurationProvider.Akka.Services;
using DMS.Akka;
using DMS.Akka.Actors;
using DMS.Akka.Services;
using DMS.Akka.Services.Interfaces;
using GARTEVO.Akka;
using GARTEVO.Akka.Actors;
using GARTEVO.Akka.Services;
using Microsoft.Extensions.Configuration;

namespace ConfigurationProvider.Service;

/// <summary>
/// Creates the actors that meet on the event stream: the export watcher, the configuration
/// provider, its GARTEVO and DMS bridges, the GARTEVO decryptor and the DMS actor with its children.
/// </summary>
public static class ConfigurationProviderActors
{
    private const string CAMERAEXPORTPATH = "CameraExportPath";
    private const string CAMERAEXPORTENCRYPTED = "CameraExportEncrypted";

    /// <summary>
    /// Returns the watcher, which starts the sync each time the camera export changes.
    /// </summary>
    public static IActorRef Create(ActorSystem system, IConfiguration configuration, IHttpClientFactory httpClientFactory)
    {
        var dmsConfig = DMSConfig.CreateDMSConfigConfiguration(configuration);
        IDMSService dmsService = new DMSService(dmsConfig);
        IHttpService httpService = new HttpService();
        // Each call makes a new HttpActor under the factory it is given. All of them share one
        // HttpService instance.
        Func<IActorRefFactory, IActorRef> httpActorMaker =
            factory => factory.ActorOf(HttpActor.CreateProps(httpService, httpClientFactory));
        // The children are passed as factories, not as refs. DMSActor is given one factory to
        // create each child.
        system.ActorOf(DMSActor.CreateProps(new DMSMapService(dmsConfig),
                factory => factory.ActorOf(DMSMapActor.CreateProps(dmsService, httpActorMaker)),
                factory => factory.ActorOf(DMSProcessActor.CreateProps(dmsService, httpActorMaker)),
                factory => factory.ActorOf(DMSCertificateActor.CreateProps(dmsService, httpActorMaker))),
            DMSActor.Name);

        var decryptorService = new DecryptorService(CameraConfiguration.CreateCameraConfiguration(configuration), new CertificateService());
        system.ActorOf(GARTEVOActor.CreateProps(factory => factory.ActorOf(GARTEVODecryptActor.CreateProps(decryptorService))),
            GARTEVOActor.Name);

        // Each actor gets a fixed name, so calling Create twice on one system throws on the name
        // that is already taken.
        system.ActorOf(ConfigurationProviderActor.CreateProps(new ConfigurationProviderService()), ConfigurationProviderActor.Name);
        system.ActorOf(ConfigurationProviderDMSMapActor.CreateProps(new ConfigurationProviderDMSMapService()), ConfigurationProviderDMSMapActor.Name);
        system.ActorOf(ConfigurationProviderGARTEVOMapActor.CreateProps(), ConfigurationProviderGARTEVOMapActor.Name);

        // The path is checked only after the other actors are started. A missing CameraExportPath
        // therefore throws with those actors already in the system.
        var exportPath = configuration[CAMERAEXPORTPATH];
        if (string.IsNullOrWhiteSpace(exportPath))
            throw new ArgumentNullException($"Missing {CAMERAEXPORTPATH}  in configuration file section.");
        // GetValue<bool> gives false when CameraExportEncrypted is missing.
        return system.ActorOf(CameraConfigurationWatcherActor.CreateProps(exportPath, configuration.GetValue<bool>(CAMERAEXPORTENCRYPTED)),
            CameraConfigurationWatcherActor.Name);
    }
}
