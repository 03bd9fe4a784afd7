/*
 * Copies files for each requested source and destination pair and reports progress as it goes. In
 * the Ready behaviour a DownloadFiles message is handled entry by entry: the destination folder is
 * created if absent, every file directly in the source folder is copied into it, and a
 * DownloadProgress goes to the notification actor after each entry. The sender gets a
 * DownloadCompleted carrying the entries on success, or carrying the exception if the actor
 * restarts after failing on DownloadFiles.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.ValueObject.Contract;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Actors
{
    public class DownloaderActor : ReceiveActor
    {
        public const string Name = nameof(DownloaderActor);
        private readonly ILogging _log;
        private readonly INotificationActorFactory _notifyActorFactory;
        private readonly IFile _file;
        private readonly IFileSystem _fileSystem;
        private readonly IDirectory _directory;
        private readonly IActorRef _notifyActor;

        public DownloaderActor(
            INotificationActorFactory notifyActorFactory,
            IFile file,
            IDirectory directory
)
        {
            _notifyActorFactory = notifyActorFactory.ThrowIfNull(nameof(notifyActorFactory));
            _file = file.ThrowIfNull(nameof(file));
            _directory = directory.ThrowIfNull(nameof(directory));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            _notifyActor = _notifyActorFactory.CreateActor("NotifyActor", Context);

            Become(Ready);
        }

        public static Props CreateProps(INotificationActorFactory notifyActorFactory, IFile file, IDirectory directory)
            => Props.Create<DownloaderActor>(notifyActorFactory, file, directory);

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        /// <summary>
        /// A failure while handling DownloadFiles still answers the sender, with a
        /// DownloadCompleted built from the exception instead of the file list.
        /// </summary>
        protected override void PreRestart(Exception reason, object message)
        {
            if (message is DownloadFiles)
                Sender.Tell(new DownloadCompleted(reason));

            base.PreRestart(reason, message);
        }

        private void Ready()
        {
            Receive<DownloadFiles>(msg =>
            {
                _log.Info(nameof(DownloadFiles), $"Starting download {msg.FilesToDownload.Count()} packages.");
                DownloadFilesRequested(msg);
                // Sent only after every entry is copied, because DownloadFilesRequested runs
                // synchronously; an exception skips this reply and leaves it to PreRestart.
                Sender.Tell(new DownloadCompleted(msg.FilesToDownload));
            });
        }

        private void DownloadFilesRequested(DownloadFiles message)
        {
            // Progress starts at 0 before any copy and rises by one per entry, so three entries
            // give (3,0), (3,1), (3,2), (3,3).
            short index = 0;
            NotifyDownloadProgress(message.FilesToDownload.Count(), index++);
            foreach (IFileToDownload file in message.FilesToDownload)
            {
                CreateFolder(file.Destination);
                CopyAll(file.Source, file.Destination);
                NotifyDownloadProgress(message.FilesToDownload.Count(), index++);
            }
        }

        private void CreateFolder(string folder)
        {
            if (!_directory.Exists(folder))
            {
                _directory.CreateDirectory(folder);
            }
        }

        private void NotifyDownloadProgress(int total, int downloaded)
        {
            _notifyActor.Tell(new DownloadProgress(total, downloaded));
        }

        private void CopyAll(string source, string target)
        {
            // GetFiles without a pattern lists only the files directly in source, so subfolders
            // are not copied and each file keeps its name under target.
            _directory.GetFiles(source)
                                .ForEach((file) =>
                                {
                                    string fileName = Path.GetFileName(file);
                                    string outFile = Path.Combine(target, fileName);
                                    // Copy without an overwrite flag throws when a file of that
                                    // name already exists in target, which ends the whole
                                    // download.
                                    _file.Copy(file, outFile);
                                });
        }
    }
}
