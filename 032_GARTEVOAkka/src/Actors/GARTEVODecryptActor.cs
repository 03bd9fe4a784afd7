using Akka.Actor;
using Akka.Event;
using GARTEVO.Akka.Message.Commands;
using GARTEVO.Akka.Message.Events;
using GARTEVO.Akka.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.Versioning;

namespace GARTEVO.Akka.Actors;

/// <summary>
/// Actor for decrypt a file , this deals with encrypt and not encryoted files
/// </summary>
public sealed class GARTEVODecryptActor : ReceiveActor
{
    #region private_readonly
    private readonly IDecryptorService _decryptorService;
    private readonly ILoggingAdapter _log = Context.GetLogger();
    #endregion


    #region public_readonly
    /// <summary>
    /// Name of the Actor , useful when create actor in actor system
    /// </summary>
    public static string Name => "GARTEVODecryptActor";

    /// <summary>
    /// Create all needed properties for the Actor
    /// </summary>
    public static Props CreateProps(IDecryptorService decryptorService) => Props.Create<GARTEVODecryptActor>(decryptorService);
    #endregion
    /// <summary>
    /// Initializes a new instance of the <see cref="GARTEVODecryptActor"/> class.
    /// </summary>
    public GARTEVODecryptActor(IDecryptorService decryptorService)
    {
        _decryptorService = decryptorService;
        // Handlers are registered only through Become, so Ready defines the whole behavior.
        Become(Ready);
    }
    #region protected_methods
    /// <summary>
    /// Receive Unhandled Actors, useful when extra actor is added
    /// </summary>
    protected override void Unhandled(object message)
    {
        // Does not call base, so unmatched messages are only logged at debug level.
        _log.Debug("Message Unhandled: " + message.GetType().Name);
    }

    /// <summary>
    /// PreStart
    /// </summary>
    protected override void PreStart()
    {
        this._log.Debug("started.");
    }

    /// <summary>
    /// PostStop
    /// </summary>
    protected override void PostStop()
    {
        this._log.Debug("stoped.");
    }
    #endregion
    #region private_methodes

    /// <summary>
    /// ready state
    /// </summary>
    private void Ready()
    {
        // ReceiveAsync holds the mailbox until the handler finishes, so one worker processes one
        // file at a time.
        ReceiveAsync<DecryptFile>(async msg =>
        {
            _log.Info("Received Decrypt File - " + msg.FullPath);

            // A missing file is sent back as an error reply, which GARTEVOActor counts as a failed
            // attempt and retries.
            if (!File.Exists(msg.FullPath))
            {
                 
                _log.Error($"File {msg.FullPath} don't exists");
                Sender.Tell(new DecryptedFile(msg.RequesterId, new Exception($"File {msg.FullPath} don't exists")));
                return;
            }

            try
            {
                GARTEVOCameraExport result;
                if (msg.IsEncrypted)
                { 
                    result = await _decryptorService.DecryptFileToObjectAsync<GARTEVOCameraExport>(msg.FullPath);
                }
                else
                {
                    var fileTxt = File.ReadAllText(msg.FullPath);
                    // Empty or whitespace-only text is rejected before parsing.
                    if( string.IsNullOrEmpty(fileTxt) || string.IsNullOrWhiteSpace(fileTxt))
                    {
                        _log.Error($"File {msg.FullPath} don't have content");
                        Sender.Tell(new DecryptedFile(msg.RequesterId, new Exception($"File {msg.FullPath} don't have content")));
                        return;
                    }
                    // Unencrypted exports are parsed directly, with no certificate or .dat file
                    // involved.
                    result = JsonConvert.DeserializeObject<GARTEVOCameraExport>(fileTxt) ;
                }
                // Sender stays valid after the await because ReceiveAsync runs the continuation in
                // the actor's context.
                Sender.Tell(new DecryptedFile(msg.RequesterId, result));
            }
            catch (Exception error)
            {
                // Failures are replied as errors rather than thrown, so they reach GARTEVOActor's
                // retry count instead of the supervisor.
                _log.Error($"Error while trying to decrypt camera info. {error}");
                Sender.Tell(new DecryptedFile(msg.RequesterId, error));
            }
        });
    }
    #endregion
}
