/*
 * Answers manifest queries for Scoop components. GetComponentInfo returns selected key values from
 * a component's JSON manifest, and ValidateManifests checks a component's manifest file. The
 * manifest folder is resolved once at construction from the bucket path in the options. Each
 * request confines the "<component>.json" file to its folder before the manifest service reads it.
 * Every request is answered to its sender with a Result: Ok on success, or Error wrapping an
 * Exception that carries the message.
 */
using System;
using System.IO;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using Scoop.Akka.Messages.Commands;
using Scoop.Akka.Services;
using SharedDomain.Messages.Queries;

namespace Scoop.Akka.Actors
{
    public class ScoopManifestActor : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string Name = "ComponentInfo";

        private readonly ILogging _log;
        private readonly ScoopManifestService _manifestService;
        private readonly ScoopOptions _options;
        private readonly string _localManifestPath;

        public ScoopManifestActor(IOptionsMonitor<ScoopOptions> options, ScoopManifestService manifestService)
        {
            _manifestService = manifestService.ThrowIfNull(nameof(manifestService));
            // Options are read once, so later changes to the monitored options do not move this
            // instance's manifest folder.
            _options = options.CurrentValue;
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _localManifestPath = _manifestService.GetLocalManifestPath(_options.BucketPath);
            Become(Ready);
        }

        public static Props CreateProps(
            IOptionsMonitor<ScoopOptions> options,
            ScoopManifestService manifestService)
        {
            return Props.Create(() => new ScoopManifestActor(
                 options,
                 manifestService));
        }

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("stoped.");
            base.PostStop();
        }

        private void Ready()
        {
            Receive<GetComponentInfo>(msg =>
            {
                _log.Info(nameof(GetComponentInfo), $"Component: {msg.ComponentName}");
                // Each requested key is logged on its own line.
                msg.Keys.ForEach(key => _log.Info("Key: " + key));
                GetComponentManifestKeyValues(msg);
            });
            Receive<ValidateManifests>(msg =>
            {
                _log.Info(nameof(ValidateManifests), $"Component: {msg.ComponentName} - Path: {msg.ManifestsPath}");
                ValidateComponentManifests(msg);
            });
        }

        /// <summary>
        /// Replies after three checked steps: path containment, reading the manifest JSON (with
        /// error text from the service's out parameter), then mapping the requested keys. The first
        /// failure replies with its error and stops.
        /// </summary>
        private void GetComponentManifestKeyValues(GetComponentInfo msg)
        {
            var filePath = Path.Combine(_localManifestPath, msg.ComponentName + ".json");
            if (!IsWithinFolder(_localManifestPath, filePath))
            {
                var pathError = $"Invalid component name: {msg.ComponentName}.";
                _log.Error(pathError);
                Sender.Tell(Result.Error<ReadOnlyDictionary<string, object>, Exception>(new Exception(pathError)));
                return;
            }

            var manifestJsonData = _manifestService.GetManifestJsonData(msg.ComponentName, filePath, out string error);
            if (manifestJsonData.IsNone)
            {
                _log.Error(error);
                Sender.Tell(Result.Error<ReadOnlyDictionary<string, object>, Exception>(new Exception(error)));
                return;
            }

            var json = manifestJsonData.ValueOrDefault();
            _log.Debug($"Manifest file found: { filePath}.");
            var keyValues = _manifestService.MapManifestDataKeysValues(json, msg.Keys, out error);
            // A null map signals failure, and the service's error text is sent back.
            if (keyValues == null)
            {
                _log.Error(error);
                Sender.Tell(Result.Error<ReadOnlyDictionary<string, object>, Exception>(new Exception(error)));
                return;
            }

            Sender.Tell(Result.Ok<ReadOnlyDictionary<string, object>>(
                new ReadOnlyDictionary<string, object>(keyValues)));
        }

        private void ValidateComponentManifests(ValidateManifests message)
        {
            // An empty or null path in the message falls back to the configured manifest folder.
            var localPath = message.ManifestsPath.IsNullOrEmpty() ? _localManifestPath : message.ManifestsPath;
            var componentManifest = message.ComponentName + ".json";
            if (!IsWithinFolder(localPath, Path.Combine(localPath, componentManifest)))
            {
                Sender.Tell(Result.Error<ValidateManifests, Exception>(
                    new Exception($"Invalid component name: {message.ComponentName}.")));
                return;
            }

            if (!_manifestService.ValidateManifestFile(localPath, componentManifest, out string error))
            {
                Sender.Tell(Result.Error<ValidateManifests, Exception>(new Exception(error)));
                return;
            }

            // Success echoes the original request back inside the Ok result.
            Sender.Tell(Result.Ok<ValidateManifests>(message));
        }

        /// <summary>
        /// Returns true only if filePath resolves inside folder. Example: folder "C:\m" with
        /// component "..\x" resolves to "C:\x.json", whose relative path is "..\x.json", so the
        /// result is false. Component "git" gives relative "git.json", so the result is true.
        /// </summary>
        private static bool IsWithinFolder(string folder, string filePath)
        {
            try
            {
                // Appending a separator makes GetRelativePath treat folder as a directory.
                var basePath = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
                var fullPath = Path.GetFullPath(filePath);
                var relative = Path.GetRelativePath(basePath, fullPath);
                // GetRelativePath returns a rooted path when the target lies under another root,
                // such as another drive. Path.Combine returns a rooted component name as-is, so
                // that case is caught here.
                return !Path.IsPathRooted(relative)
                    && relative != ".."
                    && !relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                    && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any failure resolving the paths, such as invalid characters, counts as outside
                // the folder.
                return false;
            }
        }
    }
}
